/*
 * Decodes incoming byte packets for a race feed and encodes race state back into the same formats.
 * Byte 0 holds the packet ID, and the race ID follows as a big-endian pair. Each field is
 * big-endian and scaled to integers: positions are unsigned 32-bit millimetres offset by
 * 2147483648, and times and angles are hundredths. Readers unpack a packet and pass the values to
 * a YachtRace Add or Update method. Writers walk the race's collections and build one packet per
 * record through BinaryGenerator's StartPacket, Add, EndPacket and WritePacket calls. The shared
 * PID field is set from the last packet inspected and is passed on to AddBoatData.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

class MiroViaPacketProcessor : PacketProcessor
{
	/// <summary>
	/// Packet IDs for the second boat and mark formats and the audio format. The dispatch override
	/// routes these, and the base IDs are set in the constructor.
	/// </summary>
	protected int BoatV2 = 0xB3;
	protected int MarkV2 = 0xB5;
	protected int AudioPacket = 0xBA;

	public MiroViaPacketProcessor()
	{
		Undefined	= 0xFF;
		HeartBeat	= 0xA0;
		CourseInfo	= 0xA1;
		Wind		= 0xA2;
		Boat		= 0xA3;
		RoundingTime= 0xA4;
		Mark		= 0xA5;
		// MarkV2 and AudioPacket get the same values as their initialisers.
		MarkV2		= 0xB5;
		Penalty		= 0xA6;
		StateNotification = 0xA7;
		Message		= 0xA8;
		CourseBoundary		= 0xA9;
		AdvantageLine		= 0xAA;
		AudioPacket	= 0xBA;
	}

	/// <summary>
	/// Routes only the V2 boat, V2 mark and audio IDs. Any other ID falls through and reports
	/// success without doing anything here.
	/// </summary>
	protected override bool PromptedProcessPacket(YachtRace race, byte[] packet, bool processForward)
	{
		PID = packet [0];

		if (PID == BoatV2)
		{
			return ProcessBoatPacketV2(race, packet, processForward);
		}
		else if (PID == MarkV2)
		{
			return ProcessBuoyPacketV2(race, packet, processForward);
		}
		else if(PID == AudioPacket){
			return ProcessAudioPacket(race, packet, processForward);
		}

		return true;
	}

	/// <summary>
	/// Accepts a packet only if the race ID decoded from its header equals the race's ID. PID is
	/// refreshed as a side effect.
	/// </summary>
	protected override bool CheckRaceID(YachtRace race, byte[] packet)
	{
		PID = packet [0];

		RID = this.GetRaceIDFromPacket(packet);

		return RID == race.ID;
	}

	public override int GetRaceIDFromPacket(byte[] packet)
	{
		PID = packet[0];

		// V2 boat and mark packets carry an extra type byte at index 1, which shifts the race ID
		// to bytes 2 and 3.
		if (PID == MarkV2 || PID == BoatV2)
		{
			return (packet[2] << 8) | (packet[3]);
		}
		else
		{
			return (packet[1] << 8) | (packet[2]);
		}
	}

	protected override bool ProcessCourseinfoPacket(YachtRace race, byte[] packet, bool processForward)
	{
		// Eleven bytes cover the ID, race ID, 4-byte start time, leg count, 2-byte course angle
		// and status, so shorter packets are rejected.
		if (packet.Length < 11)
		{
			return false;
		}
		
		long tmpStartTime = (packet[3] << 24) | (packet[4] << 16) | (packet[5] << 8) | (packet[6]);
		int numLegs = packet[7];
		// The course angle is passed on unscaled, unlike the hundredths used for angles in other
		// packets.
		float tmpCourseAngle = ((packet[8] << 8) | (packet[9]));
		byte tmpRaceStatus = packet[10];

		race.UpdateRaceInformation (tmpStartTime, tmpCourseAngle, numLegs, tmpRaceStatus);

		return true;
	}

	protected override bool ProcessWindPacket(YachtRace race, byte[] packet, bool processForward)
	{
		// The chron is only 24 bits (bytes 3 to 5). Speed is in thousandths, so 0x1388 = 5000
		// gives 5.0, and the three angles are in hundredths.
		int tmpChron = (packet[3] << 16) | (packet[4] << 8) | (packet[5]);
		float tmpSpeed = ((packet[6] << 8) | (packet[7])) / 1000f;
		float tmpTheta = ((packet[8] << 8) | (packet[9]))/100f;
		float tmpUpwindLLAngle = ((packet[10] << 8) | (packet[11]))/100f;
		float tmpDwnwindLLAngle = ((packet[12] << 8) | (packet[13]))/100f;
		
		race.AddWindData (tmpSpeed, tmpTheta, tmpChron, tmpUpwindLLAngle, tmpDwnwindLLAngle);
		
		return true;
	}

	protected override bool ProcessBoatPacket(YachtRace race, byte[] packet, bool processForward)
	{
		// Layout after the race ID: vehicle ID, chron in hundredths, X and Y, Z, heading, heel,
		// pitch, sails and configuration byte, ending at index 26.
		int tmpVID = (packet[3] << 8) | (packet[4]);
		float tmpChron = ((packet[5] << 24) | (packet[6] << 16) | (packet[7] << 8) | (packet[8])) / 100f;

		// Array.Reverse turns the big-endian wire bytes into the little-endian order that
		// BitConverter reads on a little-endian host. Subtracting 2^31 recentres the value, so
		// bytes 80 00 03 E8 give 2147484648 - 2147483648 = 1000, which is 1.0 after dividing by
		// 1000.
		byte[] reverse = new byte[4];
		Array.Copy (packet, 9, reverse, 0, 4);
		Array.Reverse (reverse);
		float tmpPosX = ((float)((long)BitConverter.ToUInt32 (reverse, 0) - 2147483648)) / 1000f;

		Array.Copy (packet, 13, reverse, 0, 4);
		Array.Reverse (reverse);
		float tmpPosY = ((float)((long)BitConverter.ToUInt32 (reverse, 0) - 2147483648)) / 1000f;

		// Z is offset by two15. WriteBoatPackets writes two15 itself, so that value decodes to 0.
		float tmpPosZ = (((packet[17] << 8) | (packet[18])) - two15) / 1000f;
		float tmpTheta = ((packet[19] << 8) | (packet[20])) / 100f;
		// In this format heel and pitch are offset by 90 degrees, so a raw 9000 decodes to 0. The
		// V2 boat format uses 180 instead.
		float tmpHeel = (((packet[21] << 8) | (packet[22]))/100f) - 90f;
		float tmpPitch = (((packet[23] << 8) | (packet[24]))/100f) - 90f;
		byte tmpSails = packet[25];
		byte tmpConfigurationFlags = packet[26];

		race.AddBoatData (PID, tmpVID, tmpChron, tmpPosX, tmpPosY, tmpPosZ, tmpTheta, tmpHeel, tmpPitch, tmpSails, tmpConfigurationFlags, processForward, false, 0, 0, 0);

		return true;
	}

	/// <summary>
	/// Same fields as ProcessBoatPacket, but every offset is one byte later because of the boat
	/// type byte at index 1.
	/// </summary>
	protected bool ProcessBoatPacketV2(YachtRace race, byte[] packet, bool processForward)
	{
		int tmpBoatType = packet[1];
		int tmpVID = (packet[4] << 8) | (packet[5]);
		float tmpChron = ((packet[6] << 24) | (packet[7] << 16) | (packet[8] << 8) | (packet[9])) / 100f;
		
		byte[] reverse = new byte[4];
		Array.Copy (packet, 10, reverse, 0, 4);
		Array.Reverse (reverse);
		float tmpPosX = ((float)((long)BitConverter.ToUInt32 (reverse, 0) - 2147483648)) / 1000f;
		
		Array.Copy (packet, 14, reverse, 0, 4);
		Array.Reverse (reverse);
		float tmpPosY = ((float)((long)BitConverter.ToUInt32 (reverse, 0) - 2147483648)) / 1000f;
		
		float tmpPosZ = (((packet[18] << 8) | (packet[19])) - two15) / 1000f;
		float tmpTheta = ((packet[20] << 8) | (packet[21])) / 100f;
		float tmpHeel = (((packet[22] << 8) | (packet[23]))/100f) - 180f;
		float tmpPitch = (((packet[24] << 8) | (packet[25]))/100f) - 180f;
		byte tmpSails = packet[26];
		byte tmpConfigurationFlags = packet[27];

		float tmpVDGPS = 0;
		float tmpSOG = 0;
		// Only boat type 2 carries the extra VDGPS value (hundredths) and the 24-bit SOG
		// (thousandths) in bytes 28 to 32. Other types pass zeros for both.
		if(tmpBoatType == 2){
			tmpVDGPS = ((packet[28] << 8) | (packet[29])) / 100f;
			tmpSOG = ((packet[30] << 16) | (packet[31] << 8) | (packet[32])) / 1000f;
		}


		
		race.AddBoatData (PID, tmpVID, tmpChron, tmpPosX, tmpPosY, tmpPosZ, tmpTheta, tmpHeel, tmpPitch, tmpSails, tmpConfigurationFlags, processForward, false, tmpVDGPS, tmpSOG, 0);
		
		return true;
	}
	
	protected override bool ProcessRoundingTimePacket(YachtRace race, byte[] packet, bool processForward)
	{
		int tmpVID = (packet[3] << 8) | (packet[4]);
		int tmpMarkNumber = (packet[5]);
		float tmpTime = ((packet[6] << 24) | (packet[7] << 16) | (packet[8] << 8) | (packet[9])) / 100f;
		
		// A rounding time of zero is treated as no rounding and is not recorded.
		if (tmpTime > 0)
		{
			race.AddMarkRoundTime (tmpVID, tmpMarkNumber, tmpTime);
		}
		
		return true;
	}
	
	protected override bool ProcessBuoyPacket(YachtRace race, byte[] packet, bool processForward)
	{
		int tmpVID = (packet[3] << 8) | (packet[4]);
		int tmpState = (packet[5] << 8) | (packet[6]);
		byte tmpModel = packet[7];
		float tmpChron = ((packet[8] << 24) | (packet[9] << 16) | (packet[10] << 8) | (packet[11])) / 100f;
		
		byte[] reverse = new byte[4];
		Array.Copy (packet, 12, reverse, 0, 4);
		Array.Reverse (reverse);
		float tmpPosX = ((float)((long)BitConverter.ToUInt32 (reverse, 0) - 2147483648)) / 1000f;
		
		Array.Copy (packet, 16, reverse, 0, 4);
		Array.Reverse (reverse);
		float tmpPosY = ((float)((long)BitConverter.ToUInt32 (reverse, 0) - 2147483648)) / 1000f;

		// Theta stays -1 when the packet stops before bytes 20 and 21. The buoy writers send 0 for
		// a negative theta.
		float tmpTheta = -1;
		if (packet.Length >= 22)
		{
			tmpTheta = ((packet[20] << 8) | (packet[21])) / 100f;
		}
		
		race.AddBuoyData (tmpVID, tmpState, tmpModel, tmpPosX, tmpPosY, tmpChron, tmpTheta);
		
		return true;
	}

	/// <summary>
	/// Layout: ID, a version byte read as VID, a channel count, then one boat number per channel.
	/// Example: [0xBA, 1, 2, 5, 7] assigns boat 5 to channel 0 and boat 7 to channel 1.
	/// </summary>
	protected bool ProcessAudioPacket(YachtRace race, byte[] packet, bool processForward){
	
	if (packet.Length < 3)
	return false;

	int audioPacketID = packet[0];
	int VID = packet[1];
	int noChannels = packet[2];

	Debug.Log ("Got Audio Packet");
	Debug.Log ("packet: ");
	Debug.Log("VID: " + VID);
	Debug.Log("noChannels: " + noChannels);

	if (noChannels == 0)
	return true;

	// Requires one byte per announced channel after the 3-byte header before any channel is
	// assigned.
	if (packet.Length < 3 + noChannels)
	return false;

	for(int i=0; i < noChannels; i++){
	if(!AssignBoatAudioChannel(race, i, VID, packet[3 + i]))
	Debug.Log ("Could not Process Audio Packet: " + packet[3 + i] + " on Boat " + i + " on version: " + VID);
	}

	return true;

	}

	/// <summary>
	/// Registers the boat's audio stream for the given channel index, passing false as the third
	/// argument, and always returns true.
	/// </summary>
	protected bool AssignBoatAudioChannel(YachtRace race, int thisChannel, int VID, int thisBoat){

	Debug.Log("thisBoat: " + thisBoat + " Version: " + VID + " thisChannel: " + thisChannel);


	race.AddAudioStream(thisBoat, thisChannel, false);

	return true;
	}

	protected bool ProcessBuoyPacketV2(YachtRace race, byte[] packet, bool processForward)
	{
		// Same as ProcessBuoyPacket shifted by one byte for the mark type. It always reads theta
		// and then the first and last visible legs from bytes 23 and 24.
		int tmpMarkType = packet[1];
		int tmpVID = (packet[4] << 8) | (packet[5]);
		int tmpState = (packet[6] << 8) | (packet[7]);
		byte tmpModel = packet[8];
		float tmpChron = ((packet[9] << 24) | (packet[10] << 16) | (packet[11] << 8) | (packet[12])) / 100f;
		
		byte[] reverse = new byte[4];
		Array.Copy (packet, 13, reverse, 0, 4);
		Array.Reverse (reverse);
		float tmpPosX = ((float)((long)BitConverter.ToUInt32 (reverse, 0) - 2147483648)) / 1000f;
		
		Array.Copy (packet, 17, reverse, 0, 4);
		Array.Reverse (reverse);
		float tmpPosY = ((float)((long)BitConverter.ToUInt32 (reverse, 0) - 2147483648)) / 1000f;
		
		float tmpTheta = ((packet[21] << 8) | (packet[22])) / 100f;
		int minLegVisible = packet[23];
		int maxLegVisible = packet[24];
		
		race.AddBuoyData(tmpVID, tmpState, tmpModel, tmpPosX, tmpPosY, tmpChron, tmpTheta, minLegVisible, maxLegVisible);
		
		return true;
	}

	protected override bool ProcessAdvantageLinePacket(YachtRace race, byte[] packet, bool processForward)
	{
		// The side byte and the 24-bit time are passed on without scaling.
		int tmpSide = packet[3];
		float tmpTime = ((packet[4] << 16) | (packet[5] << 8) | (packet[6]));

		race.AddAdvantageLineState(new AdvLineState(tmpSide, tmpTime));
		return true;
	}

	protected override bool ProcessPenaltyPacket(YachtRace race, byte[] packet, bool processForward)
	{
		int tmpVID = (packet[3] << 8) | (packet[4]);
		// Penalty time is a 24-bit value in tenths, so 0x000258 = 600 gives 60.0. The number and
		// type bytes follow it.
		float tmpTime = ((packet[5] << 16) | (packet[6] << 8) | (packet[7])) / 10f;
		int tmpNumber = packet[8];
		int tmpType = packet[9];

		race.AddPenaltyData (tmpVID, tmpTime, tmpNumber, tmpType);

		return true;
	}

	protected override bool ProcessStateNotificationsPacket(YachtRace race, byte[] packet, bool processForward)
	{
		return true;
	}

	/// <summary>
	/// Reads a head byte, a length byte and that many ASCII characters from index 5. Index errors
	/// from a short packet are caught and logged, and the method still returns true.
	/// </summary>
	protected override bool ProcessMessagePacket(YachtRace race, byte[] packet, bool processForward)
	{
		try
		{
			int head = packet[3];
			int length = packet[4];
			string message = Encoding.ASCII.GetString(packet, 5, length);
			Debug.Log("Message: " + message + length + head);
		}
		catch (Exception e)
		{
			Debug.Log("Error processing message" + e);
		}

		return true;
	}

	protected override bool ProcessCourseBoundaryPacket(YachtRace race, byte[] packet, bool processForward)
	{
		if (packet.Length < 8)
		{
			return false;
		}

		float tmpTime = ((packet[3] << 24) | (packet[4] << 16) | (packet[5] << 8) | (packet[6])) / 100f;
		byte cornerNum = packet[7];
		int index = 0;

		// Each corner takes 8 bytes (X then Y), so 3 corners need 8 + 24 = 32 bytes.
		if (packet.Length < 8 + cornerNum * 8)
		{
			return false;
		}

		float tmpPosX, tmpPosY;
		Vector3[] vec3arr = new Vector3[cornerNum];
		byte[] reverse = new byte[4];
		for(int i = 0; i < cornerNum; i++)
		{
			index = i * 8;
			//x coordinates
			Array.Copy (packet, 8+index, reverse, 0, 4);
			Array.Reverse (reverse);
			tmpPosX = ((float)((long)BitConverter.ToUInt32 (reverse, 0) - 2147483648)) / 1000f;		
			//y coordinates
			Array.Copy (packet, 12+index, reverse, 0, 4);
			Array.Reverse (reverse);
			tmpPosY = ((float)((long)BitConverter.ToUInt32 (reverse, 0) - 2147483648)) / 1000f;
			
			// The feed's Y coordinate goes into the vector's z component with y fixed at 0,
			// matching the x/z plane that WriteCourseBoundaryPackets reads back.
			vec3arr[i] = new Vector3(tmpPosX, 0, tmpPosY);
		}

		race.UpdateCourseBoundary(tmpTime, vec3arr);


		return true;
	}

	public override void SetupYacht(YachtController yc, int key)
	{
		// Yacht setup is handed to a fresh MiroViaPacketProcessorV2 instead of being handled by
		// this processor.
		new MiroViaPacketProcessorV2().SetupYacht(yc, key);
	}

	protected override void WriteCourseinfoPackets(BinaryGenerator bg, YachtRace race)
	{
		ushort rid = (ushort)race.ID;
		// The start time is written as whole seconds since 1970-01-01. ProcessCourseinfoPacket
		// reads these four bytes back as the start time.
		uint tmpStartTime = (uint)(race.RaceTimeLink.raceStartDateAndTime.Subtract(new System.DateTime(1970,1,1)).TotalSeconds);
		ushort tmpCourseAngle = (ushort)race.courseAngle;
		byte tmpNumLegs = (byte)race.numLegs();
		byte tmpRaceStatus = (byte)race.raceStatus;
		
		List<byte> cip = new List<byte> ();
		bg.StartPacket (cip);
		// Field order matches what ProcessCourseinfoPacket reads: race ID, start time, leg count,
		// angle, status.
		bg.AddByte (cip, (byte)(this.CourseInfo));
		bg.AddBytes (cip, rid);
		bg.AddBytes (cip, tmpStartTime);
		bg.AddByte (cip, tmpNumLegs);
		bg.AddBytes (cip, tmpCourseAngle);
		bg.AddByte (cip, tmpRaceStatus);
		bg.EndPacket (cip);
		
		bg.WritePacket (cip);
	}
	
	protected override void WriteWindPackets(BinaryGenerator bg, YachtRace race)
	{
		
		// No wind packets are written when the race has no wind manager.
		if (!race.WindMgr)
		{
			return;
		}
		
		ushort rid = (ushort)race.ID;
		
		foreach (WindData windData in race.WindMgr.Winds)
		{		
			List<byte> wip = new List<byte> ();
			
			uint tmpChron = (uint)windData.chron;
			// These are the inverse of ProcessWindPacket's scaling: 5.0 becomes 5000 and 12.34
			// degrees becomes 1234.
			ushort tmpSpeed = (ushort)(windData.speed*1000f);
			ushort tmpTheta = (ushort)(windData.theta*100f);
			ushort tmpUpwindLLAngle = (ushort)(windData.uwLLAngle * 100f);
			ushort tmpDwnwindLLAngle = (ushort)(windData.dwLLAngle * 100f);
			
			bg.StartPacket (wip);
			bg.AddByte (wip, (byte)this.Wind); //packet id
			bg.AddBytes (wip, rid); //race id
			
			byte[] bytes = BitConverter.GetBytes (tmpChron);        
			Array.Reverse(bytes);
			bg.AddBytes (wip, bytes, 1, 3); //24bit and ignoring leading significant byte
			
			bg.AddBytes (wip, tmpSpeed);
			bg.AddBytes (wip, tmpTheta);
			bg.AddBytes (wip, tmpUpwindLLAngle);
			bg.AddBytes (wip, tmpDwnwindLLAngle);
			bg.EndPacket (wip);
			
			bg.WritePacket (wip);
		}
	}
	
	protected override void WriteBoatPackets(BinaryGenerator bg, YachtRace race)
	{
		ushort rid = (ushort)race.ID;
		
		//loop over all yachts and their positions
		foreach (YachtWrapper yw in race.Yachts)
		{
			ushort vid = (ushort)yw.contr.ID;
			
			foreach (PosRotTime pos in yw.contr.Positions)
			{
				// With Reduce on, a position is kept only if its chron is close to an even second:
				// chron % 2 is approximately 0 or within writeoutTimeMargin of 2. A chron of 10.0
				// is kept, while 11.0 leaves 1.0 and is kept only if the margin is at least 1.
				if (Reduce && !(Mathf.Approximately (pos.chron % 2f, 0) || Mathf.Abs(pos.chron % 2f - 2) <= StartupConfig.Instance.writeoutTimeMargin))
				{
					continue;
				}
				
				// Positions at or before 305 seconds ahead of the race start are dropped, as are
				// positions not marked as data points.
				if(pos.chron <= race.RaceTimeLink.raceStartTime - 305f)
				{
					continue;
				}
				
				if(!pos.dataPnt)
				{
					continue;
				}
				
				List<byte> bip = new List<byte> ();
				
				uint tmpChron = (uint)(pos.chron * 100f);
				// Adding 2^31 before the unsigned cast is the inverse of the reader's subtraction,
				// so -1.0 becomes 2147482648.
				uint tmpPosX = (uint)(pos.positionX * 1000f + 2147483648f);
				uint tmpPosY = (uint)(pos.positionY * 1000f + 2147483648f);
				ushort tmpPosZ = two15;
				ushort tmpTheta = (ushort)(pos.theta * 100f);
				ushort tmpHeelAng = (ushort)((pos.heelAng+90.0f) * 100f);
				// Pitch is always written as 9000, which decodes to 0 under the V1 90-degree
				// offset. Heel is offset by +90 to match.
				ushort tmpPitAng = (ushort)(90.0f * 100f);
				byte sails = pos.sails;
				byte configuration = 0;
				
				bg.StartPacket (bip);
				// Uses the V1 Boat ID and layout, so ProcessBoatPacket is the matching reader.
				bg.AddByte (bip, (byte)Boat);
				bg.AddBytes (bip, rid);
				bg.AddBytes (bip, vid);
				bg.AddBytes (bip, tmpChron);
				bg.AddBytes (bip, tmpPosX);
				bg.AddBytes (bip, tmpPosY);
				bg.AddBytes (bip, tmpPosZ);
				bg.AddBytes (bip, tmpTheta);
				bg.AddBytes (bip, tmpHeelAng);
				bg.AddBytes (bip, tmpPitAng);
				bg.AddByte (bip, sails);
				bg.AddByte (bip, configuration);
				bg.EndPacket (bip);
				
				bg.WritePacket (bip);
			}
		}
	}
	
	protected override void WriteRoundingTimePackets(BinaryGenerator bg, YachtRace race)
	{
		ushort rid = (ushort)race.ID;
		
		//loop over all yachts and their mark times
		foreach (YachtWrapper yw in race.Yachts)
		{
			ushort vid = (ushort)yw.contr.ID;
			
			float[] markTimes = yw.contr.getMarkTimes();
			for (int markIndex = 0; markIndex < markTimes.Length; markIndex++)
			{
				// Mark times equal to 100000 are not written.
				if (markTimes[markIndex] == 100000f)
				{
					continue;
				}
				
				List<byte> rip = new List<byte> ();
				
				byte markNum = (byte)markIndex;
				// The round time is written in hundredths as a full 32-bit value, matching the
				// four bytes ProcessRoundingTimePacket reads.
				uint roundTime = (uint)(markTimes[markIndex] * 100f);
				
				bg.StartPacket (rip);
				bg.AddByte (rip, (byte)RoundingTime);
				bg.AddBytes (rip, rid);
				bg.AddBytes (rip, vid);
				bg.AddByte (rip, markNum);
				bg.AddBytes (rip, roundTime);
				bg.EndPacket (rip);
				
				bg.WritePacket (rip);
			}
		}
	}

	/// <summary>
	/// Writes every buoy position in the V1 Mark layout, with no Reduce or start-time filtering.
	/// </summary>
	protected void WriteBuoyPackets2(BinaryGenerator bg, YachtRace race)
	{
		ushort rid = (ushort)race.ID;
		
		//loop over all buoys and their positions
		foreach (BuoyWrapper bw in race.Buoys)
		{
			ushort buoyId = (ushort)bw.contr.ID;
			byte buoyModel = (byte)bw.contr.model;
			
			foreach (BuoyPosRotTime pos in bw.contr.Positions)
			{
				List<byte> mip = new List<byte> ();
				
				int buoyState = pos.state;
				uint chron = (uint)(pos.chron * 100f);
				uint posX = (uint)(pos.positionX * 1000f + 2147483648f);
				uint posY = (uint)(pos.positionY * 1000f + 2147483648f);
				ushort theta = pos.theta >= 0 ? (ushort)(pos.theta * 100f) : (ushort)0;
				
				bg.StartPacket (mip);
				bg.AddByte (mip, (byte)Mark);
				bg.AddBytes (mip, rid);
				bg.AddBytes (mip, buoyId);
				bg.AddBytes (mip, (ushort)buoyState);
				bg.AddByte (mip, buoyModel);
				bg.AddBytes (mip, chron);
				bg.AddBytes (mip, posX);
				bg.AddBytes (mip, posY);
				bg.AddBytes (mip, theta);
				bg.EndPacket (mip);
				
				bg.WritePacket (mip);
			}
		}
	}

	protected override void WriteBuoyPackets(BinaryGenerator bg, YachtRace race)
	{
		ushort rid = (ushort)race.ID;
		// The mark type byte is always written as 1, filling the slot that ProcessBuoyPacketV2
		// reads as tmpMarkType.
		byte markType = 1;
		
		//loop over all buoys and their positions
		ushort buoyId;
		byte buoyModel ;
		int firstLegVisible = 0;
		int lastLegVisible = 0;
		foreach (BuoyWrapper bw in race.Buoys)
		{
			buoyId = (ushort)bw.contr.ID;
			buoyModel = (byte)bw.contr.model;
			firstLegVisible = bw.contr.firstLegVisible;
			lastLegVisible = bw.contr.lastLegVisible;

			foreach (BuoyPosRotTime pos in bw.contr.Positions)
			{
				// Uses the same even-second filter as boats, but a position whose state has bit 0
				// clear is kept regardless of its time.
				if (Reduce && !(Mathf.Approximately (pos.chron % 2f, 0) || Mathf.Abs(pos.chron % 2f - 2) <= StartupConfig.Instance.writeoutTimeMargin || (pos.state & 1) == 0))
				{
					continue;
				}
				
				if(pos.chron <= race.RaceTimeLink.raceStartTime - 305f)
				{
					continue;
				}

				List<byte> mip = new List<byte> ();
				
				ushort buoyState = (ushort)pos.state;
				uint chron = (uint)(pos.chron * 100f);
				uint posX = (uint)(pos.positionX * 1000f + 2147483648f);
				uint posY = (uint)(pos.positionY * 1000f + 2147483648f);
				ushort theta = pos.theta >= 0 ? (ushort)(pos.theta * 100f) : (ushort)0;
				
				bg.StartPacket (mip);
				bg.AddByte (mip, (byte)MarkV2);
				bg.AddByte (mip, markType);
				bg.AddBytes (mip, rid);
				bg.AddBytes (mip, buoyId);
				bg.AddBytes (mip, buoyState);
				bg.AddByte (mip, buoyModel);
				bg.AddBytes (mip, chron);
				bg.AddBytes (mip, posX);
				bg.AddBytes (mip, posY);
				bg.AddBytes (mip, theta);
				// The visible-leg bounds are truncated to one byte each, matching the single bytes
				// the V2 reader takes.
				bg.AddByte (mip, (byte)firstLegVisible);
				bg.AddByte (mip, (byte)lastLegVisible);
				bg.EndPacket (mip);
				
				bg.WritePacket (mip);
			}
		}
	}

	protected override void WriteAdvantageLinePackets(BinaryGenerator bg, YachtRace race)
	{
		;
	}
	
	protected override void WritePenaltyPackets(BinaryGenerator bg, YachtRace race)
	{
		ushort rid = (ushort)race.ID;
		uint possibleInfPersists = 0;
		foreach (YachtWrapper yw in race.Yachts)
		{
			ushort vid = (ushort)yw.contr.ID;
			
			foreach (Penalty pen in yw.contr.penalties.PenList)
			{
				
				List<byte> pip = new List<byte> ();

				// The penalty time is in tenths and is sent as 24 bits by dropping the most
				// significant byte of the reversed 4-byte value. Values at or above 2^24 lose
				// their top bits.
				uint chron = (uint)(pen.timePen * 10f);
				byte penNumber = (byte)pen.number;
				byte penType = (byte)pen.type;
				byte[] penChronEntire = BitConverter.GetBytes(chron);
				Array.Reverse(penChronEntire);
				
				bg.StartPacket(pip);
				bg.AddByte(pip, (byte)this.Penalty);
				bg.AddBytes (pip, rid);
				bg.AddBytes (pip, vid);
				bg.AddBytes (pip, penChronEntire, 1, 3);
				bg.AddByte (pip, penNumber);
				bg.AddByte (pip, penType);
				// A 4-byte zero trails each penalty packet. ProcessPenaltyPacket stops reading at
				// the type byte.
				bg.AddBytes (pip, possibleInfPersists);//possible infinite persists
				bg.EndPacket (pip);
				
				bg.WritePacket (pip);
			}
		}
	}
	
	protected override void WriteStateNotificationsPackets(BinaryGenerator bg, YachtRace race)
	{
		;
	}

	protected override void WriteCourseBoundaryPackets(BinaryGenerator bg, YachtRace race)
	{
		// No boundary packets are written when the race has no boundary object.
		if (!race.Boundary)
		{
			return;
		}
		
		ushort rid = (ushort)race.ID;

		// One packet per boundary history entry, each carrying its time and all its corners. The
		// corner count is cast to a byte.
		foreach (BoundaryDefinition boundaryHist in race.Boundary.history)
		{
			List<byte> cbp = new List<byte> ();

			uint chron = (uint)(boundaryHist.Time * 100f);
			byte numberOfCorners = (byte)boundaryHist.Points.Length;
			uint posX, posY;
			
			bg.StartPacket (cbp);
			bg.AddByte (cbp, (byte)this.CourseBoundary);
			bg.AddBytes (cbp, rid);
			bg.AddBytes (cbp, chron);
			bg.AddByte (cbp, numberOfCorners);
			
			foreach (var vec3 in boundaryHist.Points)
			{
				posX = (uint)(vec3.x * 1000f + 2147483648f);
				// The vector's z component is written as the feed's Y, which is the inverse of
				// ProcessCourseBoundaryPacket.
				posY = (uint)(vec3.z * 1000f + 2147483648f);
				
				bg.AddBytes (cbp, posX);
				bg.AddBytes (cbp, posY);
			}

			bg.EndPacket (cbp);

			bg.WritePacket (cbp);
		}
	}

	protected override void ProcessWindPointPacket(YachtRace race, byte[] packet, bool processForward)
	{
		// Unlike the other packets, race and vehicle IDs are single bytes at indexes 1 and 2,
		// followed by a wind point key and a 4-byte time in hundredths.
		int raceId = packet[1];
		int vehicleId = packet[2];
		int windPointKey = packet[3];
		float timeStamp = ((packet[4] << 24) | (packet[5] << 16) | (packet[6] << 8) | (packet[7])) / 100f;
		
		byte[] reverse = new byte[4];
		// The coordinate bytes are copied without reversing and decoded by
		// PacketProcessor.BitPosition, then divided by 10000. The two results are passed to
		// latlon2utm as its first two arguments.
		Array.Copy (packet, 8, reverse, 0, 4);
		double tmpPosXd = PacketProcessor.BitPosition (reverse) / 10000f;
		
		Array.Copy (packet, 12, reverse, 0, 4);
		double tmpPosYd = PacketProcessor.BitPosition (reverse) / 10000f;

		float tmpspeed = ((packet[16] << 8) | (packet[17])) / 100f;
		float tmptheta = ((packet[18] << 8) | (packet[19])) / 100f;

		float tmpPosX = 0;
		float tmpPosY = 0;

		double easting = 0;
		double northing = 0;
		int zoneLetter = 0;
		int zone = 0;
		// Converts to UTM easting and northing. Subtracting the texContr offsets then puts the
		// point in the same local frame as race.texContr.
		UTMConverter.latlon2utm (tmpPosXd, tmpPosYd, 361, ref zone, ref zoneLetter, out easting, out northing);
		
		tmpPosX = (float)(easting - race.texContr.offsetX);
		tmpPosY = (float)(northing - race.texContr.offsetY);
		
		race.AddWindPointData(vehicleId, windPointKey, timeStamp, tmpPosX, tmpPosY, tmptheta, tmpspeed);
	}
}
