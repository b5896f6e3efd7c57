/*
 * Decodes binary race packets into a YachtRace. ProcessPacket checks the length, stores byte 0 in
 * PID, compares the race ID in bytes 1–2 with race.ID, and then passes the packet to one abstract
 * handler per packet ID. Subclass handlers read PID afterwards, so they depend on ProcessPacket
 * running first. WriteBinary drives the matching abstract writers into a BinaryGenerator, and
 * static helpers map configuration strings to processor types and instances and unpack big-endian
 * coordinates. The U4 and U5 subclasses decode yacht keys against a TextureController and parse
 * boat, buoy and boundary packets, differing mainly in coordinate scale.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

[Serializable]
public abstract class PacketProcessor
{
	/// <summary>
	/// 2^31, subtracted from a raw unsigned 32-bit coordinate in BitPosition and U5BitPosition to
	/// recover its signed value.
	/// </summary>
	protected const long two31 = 2147483648;
	protected const int two15 = 32768;
	/// <summary>
	/// Byte 0 of the packet last passed to ProcessPacket; boat handlers forward it to
	/// race.AddBoatData.
	/// </summary>
	protected byte PID;
	/// <summary>
	/// Race ID decoded by the most recent CheckRaceID call.
	/// </summary>
	protected int RID;
	protected int HeartBeat = 0;
    static Dictionary<string, int> dn;

    #region Variables

    //Packet ID's
    protected int Undefined = 255;
    /// <summary>
    /// Compared against byte 0 in ProcessPacket. Audio and WindPacket have no branch there, so
    /// packets carrying those IDs reach PromptedProcessPacket like any other unlisted ID.
    /// </summary>
    protected int CourseInfo = 1;
    protected int Wind = 2;
    protected int Boat = 3;
    protected int RoundingTime = 4;
    protected int Mark = 5;
    protected int AdvantageLine = 6;
    protected int Penalty = 7;
    protected int StateNotification = 8;
    protected int Message = 9;
    protected int CourseBoundary = 16;
    protected int Audio = 10;

    protected int WindPacket = 0xBE;

    #endregion

    #region Protected methods to implement

    protected abstract void ProcessWindPointPacket(YachtRace race, byte[] packet, bool processForward);

    protected abstract bool PromptedProcessPacket(YachtRace race, byte[] packet, bool processForward);

    protected abstract bool ProcessCourseinfoPacket(YachtRace race, byte[] packet, bool processForward); 
    protected abstract bool ProcessWindPacket(YachtRace race, byte[] packet, bool processForward); 
    protected abstract bool ProcessBoatPacket(YachtRace race, byte[] packet, bool processForward); 
    protected abstract bool ProcessRoundingTimePacket(YachtRace race, byte[] packet, bool processForward); 
    protected abstract bool ProcessBuoyPacket(YachtRace race, byte[] packet, bool processForward); 
    protected abstract bool ProcessAdvantageLinePacket(YachtRace race, byte[] packet, bool processForward); 
    protected abstract bool ProcessPenaltyPacket(YachtRace race, byte[] packet, bool processForward); 
    protected abstract bool ProcessStateNotificationsPacket(YachtRace race, byte[] packet, bool processForward); 
    protected abstract bool ProcessMessagePacket(YachtRace race, byte[] packet, bool processForward); 
    protected abstract bool ProcessCourseBoundaryPacket(YachtRace race, byte[] packet, bool processForward);

    public abstract void SetupYacht(YachtController yc, int key);

    #endregion Protected methods to implement

    public bool Reduce { get; set; }

    public virtual bool ProcessPacket(YachtRace race, byte[] packet, bool processForward)
	{
		// Bytes 1 and 2 hold the race ID, so anything shorter is rejected before they are indexed.
		if(packet.Length < 3) return false; //this can't be a valid packet
		
		PID = packet[0];

		if(!CheckRaceID(race, packet))
		{
			// A packet with ID 186 is kept despite a race-ID mismatch, and since no branch below
			// matches 186, it goes to PromptedProcessPacket.
			if(PID == 186)
			{
				//Do nothing
			}
			else
			{
				return false;
			}
		}
		
		if(PID == CourseInfo)
		{
			ProcessCourseinfoPacket(race, packet, processForward);
		}
		else if(PID == Wind)
		{
			ProcessWindPacket(race, packet, processForward);
		}
		else if(PID == Boat)
		{
			ProcessBoatPacket(race, packet, processForward);
		}
		else if(PID == RoundingTime)
		{
			ProcessRoundingTimePacket(race, packet, processForward);
		}
		else if(PID == Mark)
		{
			ProcessBuoyPacket(race, packet, processForward);
		}
		else if(PID == AdvantageLine)
		{
			ProcessAdvantageLinePacket(race, packet, processForward);	
		}
		else if(PID == Penalty)
		{
			ProcessPenaltyPacket(race, packet, processForward);
		}
		else if(PID == StateNotification)
		{
			ProcessStateNotificationsPacket(race, packet, processForward);
		}
		else if(PID == Message)
		{
			ProcessMessagePacket(race, packet, processForward);
		}
		else if (PID == CourseBoundary)
		{
			ProcessCourseBoundaryPacket(race, packet, processForward);
		}
        else
        {
			PromptedProcessPacket(race, packet, processForward);
		}
		
		// False is returned only for short packets or a race-ID mismatch; the handlers' own bool
		// results are not passed on.
		return true;
	}

    #region Writing to Binary - Serialisation

    protected abstract void WriteCourseinfoPackets(BinaryGenerator bg, YachtRace race);
    protected abstract void WriteWindPackets(BinaryGenerator bg, YachtRace race);
    protected abstract void WriteBoatPackets(BinaryGenerator bg, YachtRace race);
    protected abstract void WriteRoundingTimePackets(BinaryGenerator bg, YachtRace race);
    protected abstract void WriteBuoyPackets(BinaryGenerator bg, YachtRace race);
    protected abstract void WriteAdvantageLinePackets(BinaryGenerator bg, YachtRace race);
    protected abstract void WritePenaltyPackets(BinaryGenerator bg, YachtRace race);
    protected abstract void WriteStateNotificationsPackets(BinaryGenerator bg, YachtRace race);
    protected abstract void WriteCourseBoundaryPackets(BinaryGenerator bg, YachtRace race);

    /// <summary>
    /// Sections land in the file in this call order, not in packet ID order. Close stays last so
    /// every writer's output reaches the open generator.
    /// </summary>
    public void WriteBinary(YachtRace race, string filename)
    {
        BinaryGenerator bg = new BinaryGenerator(filename);
        WriteCourseinfoPackets(bg, race);
        WriteBoatPackets(bg, race);
        WriteRoundingTimePackets(bg, race);
        WriteBuoyPackets(bg, race);
        WriteWindPackets(bg, race);
        WriteCourseBoundaryPackets(bg, race);
        WriteAdvantageLinePackets(bg, race);
        WritePenaltyPackets(bg, race);
        WriteStateNotificationsPackets(bg, race);
        bg.Close();
    }
    #endregion Writing to Binary - Serialisation
    #region Protocol Setup methods

    //Getting the packet processorType
    public static PacketProcessorType GetPacketProcessorType(string enumCode)
    {
        // Matching is case-sensitive, and any unmatched string, null included, yields NONE.
        // "MIROVIA2" maps to ACUPV2, which agrees with GetPacketProcessorName, so names
        // round-trip.
        var p = PacketProcessorType.NONE;
        switch (enumCode)
        {
            case "MIROVIA":
                p = PacketProcessorType.MIROVIA;
                break;
            case "MIROVIA2":
                p = PacketProcessorType.ACUPV2;
                break;
            case "STAR":
                p = PacketProcessorType.STAR;
                break;
            case "STAR1":
                p = PacketProcessorType.STAR1;
                break;
            case "NORMAL":
                p = PacketProcessorType.NORMAL;
                break;
            case "TORRONIX":
                p = PacketProcessorType.TORRONIX;
                break;
            case "PROCESSORU4":
                p = PacketProcessorType.PROCESSORU4;
                break;
            case "PROCESSORU5":
                p = PacketProcessorType.PROCESSORU5;
                break;
            default:
                p = PacketProcessorType.NONE;
                break;
        }
        return p;
    }

    public static PacketProcessor GetPacketProcessor(PacketProcessorType pProc)
    {
        // NORMAL has no case here, so both NORMAL and NONE return null and callers must check the
        // result.
        switch (pProc)
        {
            case PacketProcessorType.MIROVIA:
                return new MiroViaPacketProcessor();
            case PacketProcessorType.ACUPV2:
                return new MiroViaPacketProcessorV2();
            case PacketProcessorType.STAR:
                return new StarClassPacketProcessor();
            case PacketProcessorType.STAR1:
                return new StarClassPacketProcessorOld();
            case PacketProcessorType.TORRONIX:
                return new TorronixPacketProcessor();
            case PacketProcessorType.PROCESSORU4:
                return new PacketProcessorU4();
            case PacketProcessorType.PROCESSORU5:
                return new PacketProcessorU5();
            default:
                return null;
        }
    }

    public static string GetPacketProcessorName(PacketProcessorType pProc)
    {
        switch (pProc)
        {
            case PacketProcessorType.MIROVIA:
                return "MIROVIA";
            case PacketProcessorType.ACUPV2:
                return "MIROVIA2";
            case PacketProcessorType.STAR:
                return "STAR";
            case PacketProcessorType.STAR1:
                return "STAR1";
            case PacketProcessorType.NORMAL:
                return "NORMAL";
            case PacketProcessorType.TORRONIX:
                return "TORRONIX";

            case PacketProcessorType.PROCESSORU4:
                return "PROCESSORU4";
            case PacketProcessorType.PROCESSORU5:
                return "PROCESSORU5";

            case PacketProcessorType.NONE:
                return "NONE";
            default:
                return "NONE";
        }
    }

    #endregion Protocol Setup methods
    #region Send Message Stuff

    //Get the RaceID out from a packet
    public virtual int GetRaceIDFromPacket(byte[] packet)
    {
        // The race ID is a big-endian 16-bit value: bytes 0x01 and 0x2C give 300.
        return ((packet[1]) << 8) | (packet[2]);
    }

    /// <summary>
    /// Also stores the decoded ID in RID as a side effect.
    /// </summary>
    protected virtual bool CheckRaceID(YachtRace race, byte[] packet)
    {
        RID = GetRaceIDFromPacket(packet);
        return RID == race.ID;
    }

    #endregion Send Message Stuff
    #region Position Bit Processing Stuff

    public static float BitPosition(byte[] packet)
    {
        // The four bytes are joined big-endian as unsigned and shifted down by 2^31, so raw
        // 0x80000000 is 0 and 0x800003E8 is 1000, which becomes 1.0 after the division.
        UInt32 result = ((UInt32)packet[0] << 24) | ((UInt32)packet[1] << 16) | ((UInt32)packet[2] << 8) | packet[3];
        Int64 signedResult = result - two31;
        float bitResult = signedResult;

        return bitResult / 1000f;
    }

    /// <summary>
    /// Same offset decoding as BitPosition, but kept in double and divided by 10^7: a signed value
    /// of 375000000 gives 37.5.
    /// </summary>
    public static double U5BitPosition(byte[] packet)
    {
        UInt32 result = ((UInt32)packet[0] << 24) | ((UInt32)packet[1] << 16) | ((UInt32)packet[2] << 8) | packet[3];
        Int64 signedResult = result - two31;

        return signedResult / 10000000.0;
    }
    /// <summary>
    /// Plain unsigned big-endian value, with no offset or scaling.
    /// </summary>
    public static uint BitNumber(byte[] packet)
    {
        return (((UInt32)packet[0] << 24) | ((UInt32)packet[1] << 16) | ((UInt32)packet[2] << 8) | (UInt32)packet[3]);
    }

    #endregion Position Bit Processing Stuff

}
#region TORRONIX Packet Processor

public class PacketProcessorU4 : TorronixPacketProcessor
{
    public PacketProcessorU4()
    {

    }
    /// <summary>
    /// Splits key into bit fields: bits 15 and up give group, bits 6–14 give team, and bits 0–5
    /// give sail number. Key 33539 (0x8303) gives group 1, team 12 and sail number 3, so with
    /// forceLVFleetRacing, boatNum becomes 2.
    /// </summary>
    public override void SetupYacht(YachtController yc, int key)
    {
        int group = 0;
        int sailNumber = 1;
        group = key >> 15;

        yc.team = (key >> 6) & 511;

        sailNumber = key & 63;
        yc.setBoatNum(group);

        if (StateController.forceLVFleetRacing)
        {
            // Kept over the team number set after the texture lookup.
            yc.boatNum = sailNumber - 1;
        }

        TextureController texContr = null;

        // Looks the texture bank up by object name first and falls back to its tag.
        GameObject txObj = GameObject.Find(StateController.textureBankTag);

        if (!txObj)
        {
            txObj = GameObject.FindWithTag(StateController.textureBankTag);
        }

        // If neither lookup finds an object, calling GetComponent on the null reference throws.
        // The catch logs and returns, leaving team and boatNum set but names, flag, texture and
        // colour untouched.
        try
        {
            texContr = txObj.GetComponent<TextureController>();
        }
        catch (System.Exception Ex)
        {
            Debug.Log("TextureController Fail:");
            Debug.Log(Ex + " " + StateController.textureBankTag);
            return;
        }

        // Index of the entry for this team. An entry whose bowNumber is negative gets generic
        // "BowNumber n" labels instead of team names.
        int texContrKey = texContr.getBoatEntryByBowNumber(yc.team);

        if (texContr.yachtEntries[texContrKey].bowNumber < 0)
        {
            yc.teamName = "BowNumber " + yc.team;
            yc.teamLabel = "BowNumber " + yc.team;
            yc.legendHover = "BowNumber " + yc.team;
        }
        else
        {
            yc.teamName = texContr.yachtEntries[texContrKey].teamName;
            yc.teamLabel = texContr.yachtEntries[texContrKey].teamLabel;
            yc.legendHover = texContr.yachtEntries[texContrKey].legendHover;
        }

        if (!StateController.forceLVFleetRacing)
            yc.boatNum = yc.team;
        yc.flag = texContr.yachtEntries[texContrKey].flag;

        yc.BroadcastMessage("setYachtTexture", texContr.yachtEntries[texContrKey].boatTexture, SendMessageOptions.DontRequireReceiver);

        if (texContr.eventBowSticker)
        {
            yc.BroadcastMessage("setBoatSticker", texContr.eventBowSticker, SendMessageOptions.DontRequireReceiver);
        }

        // Entries with a near-transparent colour sample the colour board instead. The index gives
        // a slot within rows of up to 32 entries and a row number. With 40 entries and index 35:
        // boatsPerRow is 32 and tableResolution is 2, so u = 3/32 and v = (1+1)/2 = 1.0, sampled
        // at (round(0.094·width), round(height)).
        if (texContr.colorBoard && texContr.yachtEntries[texContrKey].colour.a < 0.1F)
        {
            float boatsPerRow = Mathf.Min(32f, texContr.yachtEntries.Length);
            float numColumns = Mathf.Floor(texContr.yachtEntries.Length / boatsPerRow) + 1;
            float tableResolution = Mathf.RoundToInt(Mathf.Max(numColumns, 2));

            float imageYCoordinate = Mathf.Repeat(texContrKey, boatsPerRow) / boatsPerRow;
            float imageXCoordinate = Mathf.Floor(texContrKey / boatsPerRow) + 1;
            imageXCoordinate = imageXCoordinate / tableResolution;

            yc.colour = texContr.colorBoard.GetPixel(Mathf.RoundToInt(imageYCoordinate * texContr.colorBoard.width), Mathf.RoundToInt(imageXCoordinate * texContr.colorBoard.height));
        }
        else
        {
            yc.colour = texContr.yachtEntries[texContrKey].colour;
        }

        // Registers the finished yacht with PatchImport under its team number when an instance
        // exists.
        if (PatchImport.Instance != null)
        {
            PatchImport.Instance.addYachtCall(yc, yc.team);
        }
    }
    protected override bool ProcessBoatPacket(YachtRace race, byte[] packet, bool processForward)
    {
        // Byte 1 selects the layout. Above 1, the packet needs 33 bytes, including heading and wd;
        // otherwise it needs 28 bytes, and those two fields stay 0.
        int key = packet[1];
        if (packet.Length < (key > 1 ? 33 : 28)) return false;
        // Layout: boat ID in bytes 4–5, timer in 6–9 in hundredths, latitude 10–13, longitude
        // 14–17, height 18–19, theta 20–21, pitch 22–23, heel 24–25, sails 26, status 27.
        int boatID = (((packet[4]) << 8) | (packet[5]));

        //Extract all the information from the packet
        float timer = ((packet[6] << 24) | (packet[7] << 16) | (packet[8] << 8) | packet[9]) / 100.0f;
        byte[] lat = new byte[4];
        Array.Copy(packet, 10, lat, 0, 4);
        // BitPosition divides by 1000 and this divides by another 1000, so the raw signed value is
        // in millionths: 37000000 becomes 37.0.
        double latitude = BitPosition(lat)/1000f;

        byte[] lon = new byte[4];
        Array.Copy(packet, 14, lon, 0,4);
        double longitude = BitPosition(lon)/1000f;

        // Height is offset by 32768, so raw 32768 means 0 and the result spans about -32.8 to
        // +32.8.
        float positionZ = ((((packet[18]) << 8) | (packet[19])) - 32768) / 1000.0f;
        float theta = (((packet[20]) << 8) | (packet[21])) / 100.0f;
        // Pitch and heel carry a 180 offset, so raw 18000 means 0 and raw 0 means -180.
        float pitch = (((packet[22]) << 8) | (packet[23])) / 100.0f - 180.0f;
        float heel = (((packet[24]) << 8) | (packet[25])) / 100.0f - 180.0f;
        byte sails = packet[26];
        byte status = packet[27];

        float hdg = 0;
        float wd = 0;
        if (key > 1)
        {
            hdg = (((packet[28]) << 8) | (packet[29])) / 100.0f;
            // wd is a 24-bit big-endian value in thousandths.
            wd = (((packet[30]) << 16) | (packet[31] << 8) | (packet[32])) / 1000.0f;
        }

        // Convert coordinates ------------
        double UTMLon = 0.0;
        double UTMLat = 0.0;
        int lonz = 0; int latz = 0;
        // Latitude and longitude become UTM easting and northing, and the texture controller's
        // offsets then move them into scene coordinates.
        UTMConverter.latlon2utm(latitude, longitude, 361, ref lonz, ref latz, out UTMLon, out UTMLat);
        float xVal = (float)(UTMLon - race.texContr.offsetX);
        float yVal = (float)(UTMLat - race.texContr.offsetY);


        //Send Boat data to the race
        race.AddBoatData(PID, boatID, timer, xVal, yVal, positionZ, theta, pitch, heel, sails, status, processForward, false, hdg, wd, 0);
        return true;
    }
    protected override bool ProcessBuoyPacket(YachtRace race, byte[] packet, bool processForward)
    {
        //Extract information
        int key = packet[1];
        // Buoy layout: team ID 4–5, buoy ID 6–7, type 8, timer 9–12, latitude 13–16, longitude
        // 17–20, heading 21–22 in hundredths, shape 23, colour 24. Coordinates use the same
        // millionths scale as boats.
        if (packet.Length < 25) return false;
        int teamID = (((packet[4] << 8)) | (packet[5]));
        int buoyID = (((packet[6] << 8)) | (packet[7]));
        byte buoyType = packet[8];
        float timer = ((packet[9] << 24) | (packet[10] << 16) | (packet[11] << 8) | (packet[12])) / 100.0f;
        byte[] lat = new byte[4];
        Array.Copy(packet, 13, lat, 0, 4);
        float latitude = BitPosition(lat)/1000f;
        byte[] lon = new byte[4];
        Array.Copy(packet, 17, lon, 0, 4);

        float longitude = BitPosition(lon)/1000f;
        float hdg = (((packet[21] << 8)) | (packet[22])) / 100.0f;
        int shape = ((packet[23]));
        int colour = ((packet[24]));

        float xVal = 0;
        float yVal = 0;

        //Position adjustments
        double UTMLon = 0.0;
        double UTMLat = 0.0;
        int lonz = 0; int latz = 0;
        UTMConverter.latlon2utm(latitude, longitude, 361, ref lonz, ref latz, out UTMLon, out UTMLat);
        xVal = (float)UTMLon - (float)race.texContr.offsetX;
        yVal = (float)UTMLat - (float)race.texContr.offsetY;
        //Create buoy
        race.AddBuoyData(teamID, buoyID, buoyType, xVal, yVal, timer, hdg, shape, colour);

        return true;
    }
    protected override bool ProcessCourseBoundaryPacket(YachtRace race, byte[] packet, bool processForward)
    {
        // Nine header bytes (timer in 4–7, mark count in 8) are followed by eight bytes per mark,
        // latitude then longitude. Three marks need 9 + 3·8 = 33 bytes.
        if (packet.Length < 9) return false;
        float timer = ((packet[4] << 24) | (packet[5] << 16) | (packet[6] << 8) | (packet[7])) / 100.0f;
        byte numMarks = packet[8];
        if (packet.Length < 9 + numMarks * 8) return false;
        int cnt = 0;
        float x;
        float y;
        float latitude;
        float longitude;

        Vector3[] points = new Vector3[numMarks];
        // One four-byte buffer is reused for every coordinate read.
        byte[] lat_lon = new byte[4];
        for (int i = 0; i < numMarks; i++)
        {
            cnt = i * 8;

            Array.Copy(packet, 9 + cnt, lat_lon, 0, 4);
            latitude = BitPosition(lat_lon)/1000f;

            Array.Copy(packet, 13 + cnt, lat_lon, 0, 4);
            longitude = BitPosition(lat_lon)/1000f;

            // Convert coordinates ------------
            double UTMLon = 0.0;
            double UTMLat = 0.0;
            int lonz = 0; int latz = 0;
            UTMConverter.latlon2utm(latitude, longitude, 361, ref lonz, ref latz, out UTMLon, out UTMLat);
            x = (float)UTMLon - (float)race.texContr.offsetX;
            y = (float)UTMLat - (float)race.texContr.offsetY;

            // Northing goes into Z, so the boundary lies in the horizontal plane at height 0.
            points[i] = new Vector3(x, 0, y);
        }
        //Update boundary
        race.UpdateCourseBoundary(timer, points);

        return true;
    }
}

#endregion TORRONIX Packet Processor

#region U5 Packet Processor

public class PacketProcessorU5 : TorronixPacketProcessor
{
    public PacketProcessorU5()
    {

    }
    /// <summary>
    /// Same key decoding and texture lookup as PacketProcessorU4. This version also renames the
    /// GameObject to "YACHT_" plus the team name, copies customData, and skips the texture
    /// broadcast when the entry has no boatTexture.
    /// </summary>
    public override void SetupYacht(YachtController yc, int key)
    {
        int group = 0;
        int sailNumber = 1;
        group = key >> 15;

        yc.team = (key >> 6) & 511;

        sailNumber = key & 63;
        yc.setBoatNum(group);

        if (StateController.forceLVFleetRacing)
        {
            yc.boatNum = sailNumber - 1;
        }

        TextureController texContr = null;

        GameObject txObj = GameObject.Find(StateController.textureBankTag);

        if (!txObj)
        {
            txObj = GameObject.FindWithTag(StateController.textureBankTag);
        }

        try
        {
            texContr = txObj.GetComponent<TextureController>();
        }
        catch (System.Exception Ex)
        {
            Debug.Log("TextureController Fail:");
            Debug.Log(Ex + " " + StateController.textureBankTag);
            return;
        }

        int texContrKey = texContr.getBoatEntryByBowNumber(yc.team);

        if (texContr.yachtEntries[texContrKey].bowNumber < 0)
        {
            yc.teamName = "BowNumber " + yc.team;
            yc.teamLabel = "BowNumber " + yc.team;
            yc.legendHover = "BowNumber " + yc.team;
        }
        else
        {

            yc.name = "YACHT_"+texContr.yachtEntries[texContrKey].teamName;
            yc.teamName = texContr.yachtEntries[texContrKey].teamName;
            yc.teamLabel = texContr.yachtEntries[texContrKey].teamLabel;
            yc.legendHover = texContr.yachtEntries[texContrKey].legendHover;
            yc.customData = texContr.yachtEntries[texContrKey].customData;
        }

        if (!StateController.forceLVFleetRacing)
            yc.boatNum = yc.team;
        yc.flag = texContr.yachtEntries[texContrKey].flag;
        if (texContr.yachtEntries[texContrKey].boatTexture != null)
        {
            yc.BroadcastMessage("setYachtTexture", texContr.yachtEntries[texContrKey].boatTexture, SendMessageOptions.DontRequireReceiver);
        }
        if (texContr.eventBowSticker)
        {
            yc.BroadcastMessage("setBoatSticker", texContr.eventBowSticker, SendMessageOptions.DontRequireReceiver);
        }

        if (texContr.colorBoard && texContr.yachtEntries[texContrKey].colour.a < 0.1F)
        {
            float boatsPerRow = Mathf.Min(32f, texContr.yachtEntries.Length);
            float numColumns = Mathf.Floor(texContr.yachtEntries.Length / boatsPerRow) + 1;
            float tableResolution = Mathf.RoundToInt(Mathf.Max(numColumns, 2));

            float imageYCoordinate = Mathf.Repeat(texContrKey, boatsPerRow) / boatsPerRow;
            float imageXCoordinate = Mathf.Floor(texContrKey / boatsPerRow) + 1;
            imageXCoordinate = imageXCoordinate / tableResolution;

            yc.colour = texContr.colorBoard.GetPixel(Mathf.RoundToInt(imageYCoordinate * texContr.colorBoard.width), Mathf.RoundToInt(imageXCoordinate * texContr.colorBoard.height));
        }
        else
        {
            yc.colour = texContr.yachtEntries[texContrKey].colour;
        }

        if (PatchImport.Instance != null)
        {
            PatchImport.Instance.addYachtCall(yc, yc.team);
        }
    }
    protected override bool ProcessBoatPacket(YachtRace race, byte[] packet, bool processForward)
    {
        int key = packet[1];
        // The extended layout is two bytes longer than U4's because bytes 33–34 add speed_wd.
        if (packet.Length < (key > 1 ? 35 : 28)) return false;
        int boatID = (((packet[4]) << 8) | (packet[5]));

        //Extract all the information from the packet
        float timer = ((packet[6] << 24) | (packet[7] << 16) | (packet[8] << 8) | packet[9]) / 100.0f;
        byte[] lat = new byte[4];
        Array.Copy(packet, 10, lat, 0, 4);
        // U5 boat coordinates use a 10^7 scale in double precision, rather than U4's 10^6.
        double latitude = U5BitPosition(lat);

        byte[] lon = new byte[4];
        Array.Copy(packet, 14, lon, 0, 4);
        double longitude = U5BitPosition(lon);

        float positionZ = ((((packet[18]) << 8) | (packet[19])) - 32768) / 1000.0f;
        float theta = (((packet[20]) << 8) | (packet[21])) / 100.0f;
        float pitch = (((packet[22]) << 8) | (packet[23])) / 100.0f - 180.0f;
        float heel = (((packet[24]) << 8) | (packet[25])) / 100.0f - 180.0f;
        byte sails = packet[26];
        byte status = packet[27];

        float hdg = 0;
        float wd = 0;
        float speed_wd = 0;
        if (key > 1)
        {
            hdg = (((packet[28]) << 8) | (packet[29])) / 100.0f;
            wd = (((packet[30]) << 16) | (packet[31] << 8) | (packet[32])) / 1000.0f;
            speed_wd = ((packet[33] << 8) | packet[34]);
            // Stored in hundredths with a 100 offset: raw 10000 gives 0, and raw 10550 gives 5.5.
            speed_wd = (speed_wd / 100f) - 100f;
        }

        // Convert coordinates ------------
        double UTMLon = 0.0;
        double UTMLat = 0.0;
        int lonz = 0; int latz = 0;
        UTMConverter.latlon2utm(latitude, longitude, 361, ref lonz, ref latz, out UTMLon, out UTMLat);
        float xVal = (float)(UTMLon - race.texContr.offsetX);
        float yVal = (float)(UTMLat - race.texContr.offsetY);

        // The flag is true when latitude and longitude are both near 0, or when the timer alone is
        // near 0, because && binds tighter than ||.
        race.AddBoatData(PID, boatID, timer, xVal, yVal, positionZ, theta, pitch, heel, sails, status, processForward, Mathf.Approximately((float)latitude,0) && Mathf.Approximately((float)longitude,0) || Mathf.Approximately(timer,0), hdg, wd, speed_wd);
        return true;
    }
    protected override bool ProcessBuoyPacket(YachtRace race, byte[] packet, bool processForward)
    {
        //Extract information
        int key = packet[1];
        // Same 25-byte buoy layout as U4.
        if (packet.Length < 25)
        {
            Debug.Log("Packet too small");
            return false;
        }
        int teamID = (((packet[4] << 8)) | (packet[5]));
        int buoyID = (((packet[6] << 8)) | (packet[7]));
        byte buoyType = packet[8];
        float timer = ((packet[9] << 24) | (packet[10] << 16) | (packet[11] << 8) | (packet[12])) / 100.0f;
        byte[] lat = new byte[4];
        Array.Copy(packet, 13, lat, 0, 4);
        // BitPosition's 1000 times this 10000 gives the 10^7 scale used for U5 boat positions,
        // computed here in float.
        float latitude = BitPosition(lat) / 10000.0f;
        byte[] lon = new byte[4];
        Array.Copy(packet, 17, lon, 0, 4);
        float longitude = BitPosition(lon) / 10000.0f;

        float hdg = (((packet[21] << 8)) | (packet[22])) / 100.0f;
        int shape;
        shape = ((packet[23]));
        int colour = ((packet[24]));

        float xVal = 0;
        float yVal = 0;

        //Position adjustments
        double UTMLon = 0.0;
        double UTMLat = 0.0;
        int lonz = 0; int latz = 0;
        UTMConverter.latlon2utm(latitude, longitude, 361, ref lonz, ref latz, out UTMLon, out UTMLat);
        xVal = (float)UTMLon - (float)race.texContr.offsetX;
        yVal = (float)UTMLat - (float)race.texContr.offsetY;
        //Create buoy
        race.AddBuoyData(teamID, buoyID, buoyType, xVal, yVal, timer, hdg, shape, colour);

        return true;
    }
    protected override bool ProcessCourseBoundaryPacket(YachtRace race, byte[] packet, bool processForward)
    {
        if (packet.Length < 9) return false;
        float timer = ((packet[4] << 24) | (packet[5] << 16) | (packet[6] << 8) | (packet[7])) / 100.0f;
        byte numMarks = packet[8];
        if (packet.Length < 9 + numMarks * 8) return false;
        int cnt = 0;
        float x;
        float y;
        float latitude;
        float longitude;

        Vector3[] points = new Vector3[numMarks];
        byte[] lat_lon = new byte[4];
        for (int i = 0; i < numMarks; i++)
        {
            cnt = i * 8;

            Array.Copy(packet, 9 + cnt, lat_lon, 0, 4);
            // Boundary points use the same 10^7 scale as U5 buoys; the layout and length checks
            // match U4.
            latitude = BitPosition(lat_lon) / 10000.0f;

            Array.Copy(packet, 13 + cnt, lat_lon, 0, 4);
            longitude = BitPosition(lat_lon) / 10000.0f;

            // Convert coordinates ------------
            double UTMLon = 0.0;
            double UTMLat = 0.0;
            int lonz = 0; int latz = 0;
            UTMConverter.latlon2utm(latitude, longitude, 361, ref lonz, ref latz, out UTMLon, out UTMLat);
            x = (float)UTMLon - (float)race.texContr.offsetX;
            y = (float)UTMLat - (float)race.texContr.offsetY;

            points[i] = new Vector3(x, 0, y);
        }
        //Update boundary
        race.UpdateCourseBoundary(timer, points);

        return true;
    }
}

#endregion U5 Packet Processor
