using UnityEngine;

public class TorronixPacketProcessor : MiroViaPacketProcessorV2
{
	protected int VID;
	
	public TorronixPacketProcessor()
	{
		// Message type codes for this feed, in decimal with the hex in the trailing comments; Audio
		// takes 186, the code between CourseBoundary and AdvantageLine.
		Undefined = 255;
		HeartBeat = 176;              //176 : 0xB0
		CourseInfo = 177;             //177 : 0xB1
		Wind = 178;                   //178 : 0xB2
		Boat = 179;                   //179 : 0xB3
		RoundingTime = 180;           //180 : 0xB4
		Mark = 181;                   //181 : 0xB5
		Penalty = 182;                //182 : 0xB6
		StateNotification = 183;      //183 : 0xB7
		Message = 184;                //184 : 0xB8
		CourseBoundary = 185;         //185 : 0xB9
		AdvantageLine = 187;          //187 : 0xBB
		Audio = 186;
	}
	
	protected override bool PromptedProcessPacket(YachtRace race, byte[] packet, bool processForward)
	{
		return true;
	}

	protected override bool ProcessBoatPacket(YachtRace race, byte[] packet, bool processForward)
	{
		// 28 bytes covers every base field, bytes 0 to 27.
		if (packet == null || packet.Length < 28)
			return false;
		int version = packet[1]; // Byte 1
		// Byte 1 sets the layout: above 1 adds bytes 28 to 32, so 33 bytes are needed; above 2
		// adds bytes 33 to 34, so 35 are needed.
		if ((version > 2 && packet.Length < 35) || (version > 1 && packet.Length < 33))
			return false;
		int boatID = ((packet[4] << 8) | packet[5]); // Bytes 4 & 5	
		// Big-endian 32-bit count of hundredths: 0x00000190 is 400, giving 4.00. The shifts go
		// into a signed int, so a top byte of 0x80 or more gives a negative time.
		float Realtime = (((packet[6] << 24) | packet[7] << 16) | packet[8] << 8 | packet[9]) / 100f; // // Bytes 6 - 9
		// One 4-byte buffer is reused, and each Copy overwrites all four bytes before the next
		// decode.
		byte[] bytes = new byte[4];

		System.Array.Copy(packet, 10, bytes, 0, 4);

		float Lat = BitPosition(bytes)/1000f; // Bytes 10 - 13
		System.Array.Copy(packet, 14, bytes, 0, 4);
		float Long = BitPosition(bytes)/1000f; // Bytes 14 - 17

		// Unsigned 16-bit value with two15 subtracted, in thousandths. It is replaced below when
		// byte 1 is above 2.
		float positionZ = ((packet[18] << 8 | packet[19]) - two15)/1000f; //  Bytes 18 - 19 
	  	float theta = ((packet[20] << 8) | packet[21]) / 100f;
		// Hundredths with 180 subtracted: a raw 18000 gives 0 degrees and a raw 0 gives -180.
		float pitch = ((packet[22] << 8 | packet[23])/100f) - 180f;
		float heel = ((packet[24] << 8 | packet[25])/100f) - 180f;
		byte sails = packet[26]; // Byte 26
		byte status = packet[27]; // Byte 27
		
		float Vmg = 0f;
		float Rmg = 0f;
		
		if (version > 1) //phase 2 or above packet
		{
			Vmg = ((packet[28] << 8 | packet[29])/100f); // Bytes 28 - 29
			// Unsigned 24-bit big-endian value in thousandths.
			Rmg = ((packet[30] << 16 | packet[31] << 8 | packet[32]) / 1000f); // Bytes 30 - 32
		}
		if (version > 2)
		{
			positionZ = ((packet[33] << 8 | packet[34]) - two15)/1000f; // Bytes 33 - 34 
		}

		float boatX = 0f;
		float boatZ = 0f;
		
		double x,y;
		int pr_cm=0; //prime meredian the UTM coordinates are calculated relative to. 0 for Greenwich.
		int utmRef=0;
		int from_datum=361; //to_datum and from_datum are datum sphere identifiers. Datum 361 is WGS84.
	
		// pr_cm, utmRef and from_datum are fresh locals on each call, so a value changed by the
		// converter never carries into the next packet.
		UTMConverter.latlon2utm( Lat, Long, from_datum, ref pr_cm, ref utmRef, out x, out y);
		
		// Easting becomes map X and northing becomes map Z, relative to the texture offset.
		boatX = (float)(x-race.texContr.offsetX);
		boatZ = (float)(y-race.texContr.offsetY);
		
		race.AddBoatData(PID, boatID, Realtime, boatX, boatZ, positionZ, theta, pitch, heel, sails, status, processForward, false, Vmg, Rmg, 0.0f);

		return true;
	}

	/// <summary>
	/// key bits: 15 and up give boatType, bits 6 to 14 give the team (0 to 511), and bits 0 to 5
	/// give sailNumber (0 to 63). For example, 33091 = (1&lt;&lt;15)|(5&lt;&lt;6)|3 gives boatType 1,
	/// team 5 and sailNumber 3.
	/// </summary>
	public override void SetupYacht(YachtController yc, int key)
	{
		int boatType = 0;
		int sailNumber = 1;
		boatType = key >> 15;
		yc.team = (key >> 6) & 511;
		sailNumber = key & 63;
		
		yc.setBoatNum(boatType);
		if(StateController.forceLVFleetRacing)
		{
			// A sailNumber of 0 gives a boat number of -1.
			yc.boatNum = sailNumber-1;		
		}		
		
		// Looked up by name first, then by tag if no object has that name.
		GameObject gameObj = GameObject.Find(StateController.textureBankTag);
		if(!gameObj)
			gameObj = GameObject.FindWithTag(StateController.textureBankTag);
		
		TextureController tc;
		// If no bank object is found, the exception is logged and the yacht keeps only the number
		// and team set above.
		try{
			tc = gameObj.GetComponent(typeof(TextureController)) as TextureController;
		}
		catch(System.Exception e)
		{
			Debug.Log("TextureController Fail:");
			Debug.Log(e + " " + StateController.textureBankTag);
			return;
		}
		
		// Team 1 uses entry 0. Team 0 and teams past the end reuse the first or last entry.
		int clampedTeam = Mathf.Clamp(yc.team-1, 0, tc.yachtEntries.Length-1); // Enter the array to access the correct team elements for each yacht! -1 because team names will never be "team 0"		
		
		// An entry named empty or "NONE" gets generic "Boat N" labels instead of the team's own.
		if(tc.yachtEntries[clampedTeam].teamName != string.Empty && tc.yachtEntries[clampedTeam].teamName != "NONE")
		{	
			yc.teamName = tc.yachtEntries[clampedTeam].teamName;
			yc.teamLabel = tc.yachtEntries[clampedTeam].teamLabel;
			yc.legendHover = tc.yachtEntries[clampedTeam].legendHover;
			yc.flag = tc.yachtEntries[clampedTeam].flag;
			yc.BroadcastMessage("setYachtTexture", tc.yachtEntries[clampedTeam].boatTexture, SendMessageOptions.DontRequireReceiver); 
			
			if(tc.eventBowSticker)
				yc.BroadcastMessage("setBoatSticker", tc.eventBowSticker, SendMessageOptions.DontRequireReceiver); 			
		}
		else
		{	
			yc.Flag = tc.yachtEntries[clampedTeam].flag;
			yc.name = "Boat" + yc.team;
			yc.teamName = "Boat " + yc.team;
			yc.teamLabel = "Boat " + yc.team;
			yc.legendHover = "Boat " + yc.team;
		}
		
		if(tc.colorBoard)
		{
			// Colours come from a grid up to 32 wide. With 40 entries, index 35 gives localX 3/32
			// and row 2, so localY is 2/2 = 1. Rows count from 1, so row 1 is sampled at half
			// height here.
			float squares = Mathf.Min(32, tc.yachtEntries.Length); // num squares acrosss
			float heightSquares = Mathf.Floor(tc.yachtEntries.Length/squares) + 1; // entire height extent of colour board
			float squareHeight = Mathf.RoundToInt(Mathf.Max(heightSquares, 2.0f)); // num squares 
			float localX = Mathf.Repeat(clampedTeam, squares) / squares; // get x position from 0-1 based on team number
			float mod = Mathf.Floor(clampedTeam/squares) + 1;
			float localY = mod/squareHeight;
			
			yc.colour = tc.colorBoard.GetPixel( Mathf.RoundToInt(localX * tc.colorBoard.width),
			                                    Mathf.RoundToInt(localY * tc.colorBoard.height)); 						
		}
		else
			yc.colour = tc.yachtEntries[clampedTeam].colour; 

		if(PatchImport.Instance != null)
			PatchImport.Instance.addYachtCall(yc, yc.team);
			
		// Every yacht gets this sail texture message, including yachts that already got the team
		// texture above; it arrives after that one.
		yc.BroadcastMessage("setYachtTexture", tc.getSailTexture(sailNumber, yc.team), SendMessageOptions.DontRequireReceiver);
		yc.BroadcastMessage("setCrewForTeam", tc.getCrewTexture(yc.team), SendMessageOptions.DontRequireReceiver);
	}

	protected override bool ProcessBuoyPacket(YachtRace race, byte[] packet, bool processForward)
	{
		// 25 bytes covers every field, bytes 0 to 24.
		if (packet == null || packet.Length < 25)
			return false;
		int version = packet[1]; // Byte 1
		int markID = ((packet[4] << 8) | packet[5]); // Bytes 4 - 5
		int state = ((packet[6] << 8) | packet[7]); // Bytes 6 - 7
		byte markType = packet[8]; // Byte 8
	
		float Realtime = (((packet[9] << 24) | packet[10] << 16) | packet[11] << 8 | packet[12]) / 100f; // Bytes 9 - 12
		byte[] bytes = new byte[4];
		System.Array.Copy(packet, 13, bytes, 0, 4);
		float Lat = BitPosition(bytes)/1000f; //  Bytes 13 - 16
		System.Array.Copy(packet, 17, bytes, 0, 4);
		float Long = BitPosition(bytes)/1000f; //  Bytes 17 - 20 
		float heading = ((packet[21] << 8 | packet[22])/100f); // Bytes 21 - 22
		int firstLegVisible  = packet[23]; // Byte 23
		int lastLegVisible = packet[24]; // Byte 24
		
		float boatX = 0f;
		float boatZ = 0f;
		
		double x,y;
		int pr_cm=0; //prime meredian the UTM coordinates are calculated relative to. 0 for Greenwich.
		int utmRef=0;
		int from_datum=361; //to_datum and from_datum are datum sphere identifiers. Datum 361 is WGS84.
	
		UTMConverter.latlon2utm( Lat, Long, from_datum, ref pr_cm, ref utmRef, out x, out y);
		
		boatX = (float)x-(float)race.texContr.offsetX;
		boatZ = (float)y-(float)race.texContr.offsetY;
		
		race.AddBuoyData(markID, state, markType, boatX, boatZ, Realtime, heading, firstLegVisible, lastLegVisible);		
		return true;		
	}
	protected override bool ProcessCourseBoundaryPacket(YachtRace race, byte[] packet, bool processForward)
	{
		if (packet == null || packet.Length < 9)
			return false;
		float Realtime = (((packet[4] << 24) | packet[5] << 16) | packet[6] << 8 | packet[7] ) / 100f; // // Bytes 4 - 7
		byte noPoints = packet[8]; // Byte 8
		// A 9-byte header followed by 8 bytes per point, with latitude at 9+8i and longitude at
		// 13+8i. Three points need 33 bytes. Zero points passes an empty array on.
		if (packet.Length < 9 + noPoints * 8)
			return false;
		int segmentCount = 0;		
		Vector3[] arrBounds = new Vector3[noPoints];

		float boundX = 0f;
		float boundZ = 0f;
		float boundLat = 0f;
		float boundLong = 0f;
		

		byte[] bytes = new byte[4];
		for(int i=0; i < noPoints; i++)
		{
			segmentCount = i * 8;
			System.Array.Copy(packet, 9 + segmentCount, bytes, 0, 4);
			boundLat = BitPosition(bytes)/1000f;
			
			System.Array.Copy(packet, 13 + segmentCount, bytes, 0, 4);
			boundLong = BitPosition(bytes)/1000f;

			double x,y;
			int pr_cm=0; //prime meredian the UTM coordinates are calculated relative to. 0 for Greenwich.
			int utmRef=0;
			int from_datum=361; //to_datum and from_datum are datum sphere identifiers. Datum 361 is WGS84.
			
			UTMConverter.latlon2utm( boundLat, boundLong, from_datum, ref pr_cm, ref utmRef, out x, out y);
			
			boundX = (float)x - (float)race.texContr.offsetX;
			boundZ = (float)y - (float)race.texContr.offsetY;
			
			// Boundary points lie on the Y = 0 plane.
			arrBounds[i] = new Vector3(boundX, 0f, boundZ);
		}
		race.UpdateCourseBoundary(Realtime, arrBounds);
		return true;
	}
}
