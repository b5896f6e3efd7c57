/*
 * Reads and writes a binary race-data packet format. ProcessPacket takes a received byte array,
 * reads the type from byte 0 and the version from byte 1, and checks the 16-bit race ID in bytes
 * 2-3 against the race, except for audio and wind point packets. It then hands the packet to one
 * decoder per type, which unpacks big-endian integer fields, scales them to floats and pushes them
 * into the YachtRace. The Write methods walk the race's yachts, buoys, wind, penalties and
 * boundary history and build packets of the same layouts through a BinaryGenerator, each framed by
 * StartPacket, EndPacket and WritePacket in that order. SetupYacht decodes a key into boat type,
 * team and sail number and dresses a YachtController from the scene's TextureController; PID and
 * RID are shared fields overwritten by every ProcessPacket and CheckRaceID call.
 */
using UnityEngine;

public class MiroViaPacketProcessorV2 : PacketProcessor
{
    /// <summary>
    /// Set from byte 1 of each packet that ProcessPacket receives.
    /// </summary>
    protected int packetVersion;
    /// <summary>
    /// Sets the type codes that ProcessPacket compares byte 0 against and that the Write methods
    /// put first in each packet; every code must stay distinct, since ProcessPacket takes the first
    /// branch that matches.
    /// </summary>
    public MiroViaPacketProcessorV2()
    {
        Undefined = 0xFF;
        HeartBeat = 0xB0;
        CourseInfo = 0xB1;
        this.Wind = 0xB2;
        Boat = 0xB3;
        RoundingTime = 0xB4;
        Mark = 0xB5;
        this.Penalty = 0xB6;
        StateNotification = 0xB7;
        Message = 0xB8;
        this.CourseBoundary = 0xB9;
        this.AdvantageLine = 0xBB;
        Audio = 0xBA;
        WindPacket = 0xBE;
    }

    /// <summary>
    /// Returns false for packets under 3 bytes or, apart from the audio and wind point types, those
    /// whose race ID is missing or does not match; any other type is dispatched and reported as
    /// handled even if its decoder rejects it.
    /// </summary>
    public override bool ProcessPacket(YachtRace race , byte[] packet , bool processForward)
    {
        // Byte 0 (type), byte 1 (version) and byte 2 are the least that any branch reads before
        // its own length check.
        if (packet.Length < 3) return false;

        PID = packet[0];
        packetVersion = packet[1];
        // Check RaceID
        if ((packet.Length < 4 || !CheckRaceID(race , packet)) && PID != Audio && PID != WindPacket)
        {
            // Packets shorter than 4 bytes cannot hold the race ID that CheckRaceID reads from
            // bytes 2-3, and the length test runs first so CheckRaceID never sees them; audio and
            // wind point packets are exempt because their bytes 2-3 carry a channel count or a
            // source ID.
            return false;
        }

        if (PID == CourseInfo)
        {
            ProcessCourseinfoPacket(race , packet , processForward);
        }
        else if (PID == this.Wind)
        {
            ProcessWindPacket(race , packet , processForward);
        }
        else if (PID == Boat)
        {
            ProcessBoatPacket(race , packet , processForward);
        }
        else if (PID == RoundingTime)
        {
            ProcessRoundingTimePacket(race , packet , processForward);
        }
        else if (PID == Mark)
        {
            ProcessBuoyPacket(race , packet , processForward);
        }
        else if (PID == this.AdvantageLine)
        {
            ProcessAdvantageLinePacket(race , packet , processForward);
        }
        else if (PID == this.Penalty)
        {
            ProcessPenaltyPacket(race , packet , processForward);
        }
        else if (PID == StateNotification)
        {
            ProcessStateNotificationsPacket(race , packet , processForward);
        }
        else if (PID == Message)
        {
            ProcessMessagePacket(race , packet , processForward);
        }
        else if (PID == this.CourseBoundary)
        {
            ProcessCourseBoundaryPacket(race , packet , processForward);
        }
        else if (PID == Audio)
        {
            ProcessAudioPacket(race , packet , processForward);
        }
        else if (PID == WindPacket)
        {
            ProcessWindPointPacket(race , packet , processForward);
        }
        else
        {
            PromptedProcessPacket(race , packet , processForward);
        }

        return true;
    }

    /// <summary>
    /// Fallback for unrecognised types: accepts them and reads nothing.
    /// </summary>
    protected override bool PromptedProcessPacket(YachtRace race , byte[] packet , bool processForward)
    {
        return true;
    }

    /// <summary>
    /// Also overwrites the shared PID and RID fields, so after a failed check RID still holds the
    /// rejected packet's race ID.
    /// </summary>
    protected override bool CheckRaceID(YachtRace race , byte[] packet)
    {
        PID = packet[0];
        RID = GetRaceIDFromPacket(packet);
        return RID == race.ID;
    }

    public override int GetRaceIDFromPacket(byte[] packet)
    {
        // Bytes 2 and 3 form a big-endian 16-bit ID, for example 0x01, 0x2C gives 256 + 44 = 300;
        // the caller must make sure the packet has at least 4 bytes.
        return (packet[2] << 8) | packet[3];
    }

    protected override bool ProcessCourseinfoPacket(YachtRace race , byte[] packet , bool processForward)
    {
        // The 12-byte layout holds a 32-bit race start at 4-7, the leg count at 8, a 16-bit course
        // bearing at 9-10 passed on unscaled, and the status at 11.
        if (packet.Length < 12) return false;

        long raceStart = (packet[4] << 24) | (packet[5] << 16) | (packet[6] << 8) | packet[7];
        int numLegs = packet[8];
        float coursebearing = ( packet [ 9 ] << 8 ) | packet [ 10 ];
        byte status = packet[11];
        race.UpdateRaceInformation(raceStart , coursebearing , numLegs , status);
        return true;
    }

    protected override bool ProcessWindPacket(YachtRace race , byte[] packet , bool processForward)
    {
        // Needs 15 bytes: a 24-bit timestamp at 4-6, then four 16-bit fields. Speed is in
        // thousandths and the three angles in hundredths, so orientation bytes 0x46, 0x50 give
        // 18000 and therefore 180.0.
        if (packet.Length < 15) return false;

        int timeStamp = (packet[4] << 16) | (packet[5] << 8) | packet[6];
        float speed = ( ( packet [ 7 ] << 8 ) | packet [ 8 ] ) / 1000f;
        float orientation = ( ( packet [ 9 ] << 8 ) | packet [ 10 ] ) / 100f;
        float upwindLaylineAngle = (( packet[11] << 8 ) | packet[12]) / 100f;
        float downwindLaylineAngle = ( ( packet [ 13 ] << 8 ) | packet [ 14 ] ) / 100f;

        race.AddWindData(speed , orientation , timeStamp , upwindLaylineAngle , downwindLaylineAngle);
        return true;
    }

    protected override bool ProcessBoatPacket(YachtRace race , byte[] packet , bool processForward)
    {
        // Byte 1 is the version and sets the minimum length: 28 bytes in every case, 33 above
        // version 1 for the GPS fields at 28-32, and 35 above version 2 for a second height at
        // 33-34.
        int lengthOfPacket = packet[1];
        if (packet.Length < 28 || (lengthOfPacket > 1 && packet.Length < 33) || (lengthOfPacket > 2 && packet.Length < 35)) return false;
        int boatID = ( packet [ 4 ] << 8 ) | packet [ 5 ];
        // A 32-bit big-endian value in hundredths, so 0x00, 0x00, 0x30, 0x39 (12345) becomes
        // 123.45.
        float timeStamp = (packet[6] << 24 | (packet[7] << 16) | (packet[8] << 8) | packet[9]) / 100f;
        byte[] floatConv = new byte[4];
        // One scratch buffer is reused for the 4-byte X and Y fields, which BitPosition decodes;
        // WriteBoatPackets encodes them as the value times 1000 plus 2147483648.
        System.Array.Copy(packet , 10 , floatConv , 0 , 4);
        float positionX = BitPosition(floatConv);
        System.Array.Copy(packet , 14 , floatConv , 0 , 4);
        float positionY = BitPosition(floatConv);
        // Height is in thousandths, offset by two15; WriteBoatPackets adds 32768 after scaling by
        // 1000.
        float positionZ = ( ( ( packet [ 18 ] << 8 ) | packet [ 19 ] ) - two15 ) / 1000f;
        float theta = ( ( packet [ 20 ] << 8 ) | packet [ 21 ] ) / 100f;
        // Pitch and heel travel as (angle + 180) times 100 so that negative angles fit an unsigned
        // field, for example 17500 decodes to 175 - 180 = -5.
        float pitch = ( ( packet [ 22 ] << 8 ) | packet [ 23 ] ) / 100f - 180f;
        float heel = ( ( packet [ 24 ] << 8 ) | packet [ 25 ] ) / 100f - 180f;
        byte sails = packet[26];
        byte status = packet[27];
        float gpstime = 0f;
        float gpspositionz = 0f;
        if (lengthOfPacket > 1)
        {
            gpstime = ( ( packet [ 28 ] << 8 ) | packet [ 29 ] ) / 100f;
            gpspositionz = (packet[30] << 16 | (packet[31] << 8) | packet[32]) / 1000f;
        }
        if(lengthOfPacket > 2)
        {
            // Above version 2, this later height field replaces the one read from bytes 18-19.
            positionZ = ( (( packet [ 33 ] << 8 ) | packet [ 34 ]) - two15 ) / 1000f;
        }
        // Passes the shared PID field, so this relies on ProcessPacket having set it for this
        // packet; the trailing false and 0f are constant here.
        race.AddBoatData(PID , boatID , timeStamp , positionX , positionY , positionZ , theta , pitch , heel , sails , status , processForward , false , gpstime , gpspositionz , 0f);

        return true;
    }

    protected override bool ProcessRoundingTimePacket(YachtRace race , byte[] packet , bool processForward)
    {
        // Needs 11 bytes: the boat ID at 4-5, the mark ID at 6 and a 32-bit rounding time in
        // hundredths at 7-10.
        if (packet.Length < 11) return false;

        int boatID = (packet[4] << 8) | packet[5];
        int markID = packet[6];
        float roundingTime = (packet[7] << 24 | (packet[8] << 16) | (packet[9] << 8) | packet[10]) / 100f;

        // Check if the packet has infinite time
        if(roundingTime > 0f)
        {
            // A zero time adds nothing to the race, yet the method still reports success.
            race.AddMarkRoundTime(boatID , markID , roundingTime);
        }

        return true;
    }

    protected override bool ProcessBuoyPacket(YachtRace race , byte[] packet , bool processForward)
    {
        // Needs 25 bytes: 16-bit buoy ID and state at 4-7, the model at 8, a 32-bit timestamp in
        // hundredths at 9-12, X and Y at 13-20, the heading in hundredths at 21-22, and the first
        // and last visible legs at 23 and 24.
        if (packet.Length < 25) return false;

        int lengthOfPacket = packet[1];
        int buoyID = ( packet [ 4 ] << 8 ) | packet [ 5 ];
        int state = ( packet [ 6 ] << 8 ) | packet [ 7 ];
        byte model = packet[8];
        float timeStamp = (packet[9] << 24 | (packet[10] << 16) | (packet[11] << 8) | packet[12]) / 100f;
        byte[] floatConv = new byte[4];
        System.Array.Copy(packet , 13 , floatConv , 0 , 4);
        float positionX = BitPosition(floatConv);
        System.Array.Copy(packet , 17 , floatConv , 0 , 4);
        float positionY = BitPosition(floatConv);
        float theta = ( ( packet [ 21 ] << 8 ) | packet [ 22 ] ) / 100f;
        int firstLeg = packet[23];
        int lastleg = packet[24];

        race.AddBuoyData(buoyID , state , model , positionX , positionY , timeStamp , theta , firstLeg , lastleg);
        return true;
    }

    protected bool ProcessAudioPacket(YachtRace race , byte[] packet , bool processForward)
    {
        // Audio packets skip the race ID check, so byte 2 here is the channel count and each byte
        // from 3 on is one boat number per channel.
        int PID = packet [ 0 ];
        int VID = packet [ 1 ];
        int noChannels = packet [ 2 ];

        Debug.Log("Got Audio Packet");
        Debug.Log("packet: ");
        Debug.Log("VID: " + VID);
        Debug.Log("noChannels: " + noChannels);

        if(noChannels == 0)
        {
            return true;
        }

        // Each channel needs one byte after the 3-byte head, so 2 channels need 5 bytes; a shorter
        // packet is rejected before any channel is assigned.
        if(packet.Length < 3 + noChannels)
        {
            return false;
        }

        // Channel i gets the boat in byte 3 + i, so bytes 2, 7, 9 starting at byte 2 map channel 0
        // to boat 7 and channel 1 to boat 9.
        for(int channelLoop = 0 ; channelLoop < noChannels ; channelLoop++)
        {

            if(!AssignBoatAudioChannel(race , channelLoop , packet [ 3 + channelLoop ] , false))
            {
                Debug.Log("Could not Process Audio Packet: " + packet [ 3 + channelLoop ] + " on Boat " + channelLoop + " on version: " + VID);
            }
        }

        return true;
    }

    /// <summary>
    /// Returns true in every case once AddAudioStream has been called, so the caller's failure log
    /// does not run.
    /// </summary>
    protected bool AssignBoatAudioChannel(YachtRace race , int thisChannel , int thisBoat , bool bUpdate)
    {
        Debug.Log("thisBoat: " + thisBoat + " thisChannel: " + thisChannel);
        race.AddAudioStream(thisBoat , thisChannel , bUpdate);
        return true;
    }

    /// <summary>
    /// Advantage line packets are accepted without being read, and so are state notification
    /// packets below.
    /// </summary>
    protected override bool ProcessAdvantageLinePacket(YachtRace race , byte[] packet , bool processForward)
    {
        return true;
    }

    protected override bool ProcessPenaltyPacket(YachtRace race , byte[] packet , bool processForward)
    {
        // Needs 16 bytes: the boat ID at 4-5, a 24-bit time in tenths at 6-8, the penalty number
        // and type at 9 and 10, a 24-bit distance in thousandths at 11-13 and a 16-bit angle in
        // hundredths at 14-15, the same scaling that WritePenaltyPackets uses.
        if (packet.Length < 16) return false;

        int boatID = (packet[4] << 8) | packet[5];
        float time = (packet[6] << 16 | (packet[7] << 8) | packet[8]) / 10f;
        int penaltyNumber = packet[9];
        int penaltyType = packet[10];
        float distanceToGroundTraceOfLine = ( packet [ 11 ] << 16 | (packet[12] << 8) | packet[13] ) / 1000f;
        float angleOfGroundTraceofLine = ( ( packet [ 14 ] << 8 ) | packet [ 15 ] ) / 100f;
        race.AddPenaltyData(boatID , time , penaltyNumber , penaltyType , distanceToGroundTraceOfLine , angleOfGroundTraceofLine);
        return true;
    }

    protected override bool ProcessStateNotificationsPacket(YachtRace race , byte[] packet , bool processForward)
    {
        return true;
    }

    protected override bool ProcessMessagePacket(YachtRace race , byte[] packet , bool processForward)
    {
        try
        {
            // Byte 4 is the message type and byte 5 the text length; any exception, such as an
            // index past the end of a short packet, is logged and the packet is still reported as
            // handled.
            int message_Type = packet [ 4 ];
            int length = packet [ 5 ];

            string message = System.Text.Encoding.ASCII.GetString(packet , 5 , length);

            Debug.Log("Message: " + message + length + message_Type);
        }
        catch(System.Exception e)
        {
            Debug.Log("Error processing message" + e);
        }
        return true;
    }

    protected override bool ProcessCourseBoundaryPacket(YachtRace race , byte[] packet , bool processForward)
    {
        // Needs a 9-byte head (a 32-bit timestamp in hundredths at 4-7 and the corner count at 8)
        // plus 8 bytes per corner, so 3 corners need 33 bytes.
        if (packet.Length < 9) return false;

        float timeStamp = (packet[4] << 24 | (packet[5] << 16) | (packet[6] << 8) | packet[7]) / 100f;
        byte numberOfPositions = packet[8];
        if (packet.Length < 9 + numberOfPositions * 8) return false;
        int currentIndex = 0;
        float cornerX, cornerZ;
        Vector3[] cornerList = new Vector3[numberOfPositions];

        byte[] floatConv = new byte[4];

        // Iterate to fill the coordinates
        for(int i = 0 ; i < numberOfPositions ; i++)
        {
            // Corner i has X at 9 + 8i and its second coordinate at 13 + 8i; that second value
            // goes into Vector3.z with y set to 0, which puts the boundary on the ground plane.
            currentIndex = i * 8;
            System.Array.Copy(packet , 9 + currentIndex , floatConv , 0 , 4);
            cornerX = BitPosition(floatConv);
            System.Array.Copy(packet , 13 + currentIndex , floatConv , 0 , 4);
            cornerZ = BitPosition(floatConv);
            cornerList [ i ] = new Vector3(cornerX , 0 , cornerZ);
        }
        race.UpdateCourseBoundary(timeStamp , cornerList);
        return true;
    }

    public override void SetupYacht(YachtController yc , int key)
    {
        int type = 0;
        int sailNumber = 1;
        // The key packs the boat type above bit 14, the team in bits 6-14 and the sail number in
        // bits 0-5, so key 33091 = 32768 + 5*64 + 3 gives type 1, team 5, sail 3.
        type = key >> 15;
        yc.team = (key >> 6) & 0x1ff;
        sailNumber = (key) & 0x3f;
        yc.setBoatNum(type);
        if(StateController.forceLVFleetRacing)
        {
            // When fleet racing is forced, the boat number comes from the sail number counted from
            // 0, so sail 3 gives boatNum 2.
            yc.boatNum = sailNumber - 1;
        }

        TextureController tc;
        // Looks up the texture bank by object name first, then falls back to a tag search with the
        // same string.
        GameObject TCstore = GameObject.Find(StateController.textureBankTag);
        if(!TCstore)
        {
            TCstore = GameObject.FindWithTag(StateController.textureBankTag);
        }
        // If getting the TextureController throws, setup stops after logging, and the yacht keeps
        // only its type, team and boat number.
        try
        {
            tc = TCstore.GetComponent<TextureController>();
        }
        catch(System.Exception e)
        {
            Debug.Log("TextureController Fail:");
            Debug.Log(e + " " + StateController.textureBankTag);
            return;
        }

        // Teams count from 1, so team 1 uses entry 0; teams out of range are clamped to the first
        // or last entry rather than failing.
        int thisTeam = Mathf.Clamp(yc.team - 1 , 0 , tc.yachtEntries.Length - 1);
        // Only try to overwrite the textures if this name is not empty.
        if(tc.yachtEntries [ thisTeam ].teamName != string.Empty && tc.yachtEntries [ thisTeam ].teamName != "NONE")
        {

            yc.teamName = tc.yachtEntries [ thisTeam ].teamName;
            yc.teamLabel = tc.yachtEntries [ thisTeam ].teamLabel;
            yc.legendHover = tc.yachtEntries [ thisTeam ].legendHover;
            yc.flag = tc.yachtEntries [ thisTeam ].flag;
            // Broadcasts the entry's boat texture to the yacht's children; the sail texture
            // broadcast near the end uses the same message and arrives afterwards.
            yc.BroadcastMessage("setYachtTexture" , tc.yachtEntries [ thisTeam ].boatTexture , SendMessageOptions.DontRequireReceiver);
            if(tc.eventBowSticker)
            {
                yc.BroadcastMessage("setBoatSticker" , tc.eventBowSticker , SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            // Without a usable entry the yacht still takes the entry's flag but gets generic
            // names, so team 4 becomes Boat4 and Boat 4.
            yc.Flag = tc.yachtEntries [ thisTeam ].flag;
            yc.name = "Boat" + yc.team;
            yc.teamName = "Boat " + yc.team;
            yc.teamLabel = "Boat " + yc.team;
            yc.legendHover = "Boat " + yc.team;

        }

        // Check for color board
        if(tc.colorBoard)
        {
            // Get colorboard dims
            float div1 = Mathf.Min(32 , tc.yachtEntries.Length);
            // div1 is the number of teams per band, at most 32; div2r is the band count, floor(n /
            // div1) + 1 but never below 2.
            float div2 = Mathf.Floor(tc.yachtEntries.Length / div1) + 1;
            float div2r = Mathf.RoundToInt(Mathf.Max(div2 , 2f));

            // Sample
            float sampleY = (Mathf.Repeat(thisTeam , div1) / div1);
            // For 10 entries and team index 3, sampleY = 3/10 = 0.3 and sampleX = (0 + 1)/2 = 0.5,
            // so the pixel read lies at 30% of the width and 50% of the height; sampleY supplies
            // the horizontal coordinate.
            float sampleX = (Mathf.Floor(thisTeam / div1) + 1f) / div2r;

            // Write
            yc.colour = tc.colorBoard.GetPixel(Mathf.RoundToInt(sampleY * tc.colorBoard.width) , Mathf.RoundToInt(sampleX * tc.colorBoard.height));
        }
        else
        {
            yc.colour = tc.yachtEntries [ thisTeam ].colour;
        }

        // PatchImport is optional; when its instance exists it is told about this yacht and its
        // team.
        if(PatchImport.Instance != null)
        {
            PatchImport.Instance.addYachtCall(yc , yc.team);
        }

        // Sail and crew textures are picked by sail number and team, and are sent on every path,
        // yachts with generic names included.
        yc.BroadcastMessage("setYachtTexture" , tc.getSailTexture(sailNumber , yc.team) , SendMessageOptions.DontRequireReceiver);
        yc.BroadcastMessage("setCrewForTeam" , tc.getCrewTexture(yc.team) , SendMessageOptions.DontRequireReceiver);

    }

    protected override void WriteCourseinfoPackets(BinaryGenerator bg , YachtRace race)
    {


        ushort raceID = (ushort) race.ID;
        // The race start is written as whole seconds since the Unix epoch, with fractions dropped
        // by the cast; this is the 32-bit start that ProcessCourseinfoPacket reads.
        uint raceSeconds = (uint) race.RaceTimeLink.raceStartDateAndTime.Subtract(new System.DateTime(1970, 1, 1)).TotalSeconds;
        ushort courseAngle = (ushort) race.courseAngle;
        byte noLegs = (byte) race.numLegs();
        byte status = (byte) race.raceStatus;

        System.Collections.Generic.List<byte> toWrite = new System.Collections.Generic.List<byte>();
        bg.StartPacket(toWrite);
        bg.AddByte(toWrite , (byte) CourseInfo); // 0xB1
        // Byte 1 is the version, 1 here; the fields follow in the order ProcessCourseinfoPacket
        // reads them.
        bg.AddByte(toWrite , 1);
        bg.AddBytes(toWrite , raceID);
        bg.AddBytes(toWrite , raceSeconds);
        bg.AddByte(toWrite , noLegs);
        bg.AddBytes(toWrite , courseAngle);
        bg.AddByte(toWrite , status);
        bg.EndPacket(toWrite);
        bg.WritePacket(toWrite);
    }

    protected override void WriteWindPackets(BinaryGenerator bg , YachtRace race)
    {
        // Races without a wind manager write no wind packets.
        if(!race.WindMgr)
        {
            return;
        }

        ushort raceID = (ushort) race.ID;

        uint time;
        ushort speed;
        ushort dir;
        ushort uwLLAngle;
        ushort dwLLAngle;

        foreach(WindData thisWind in race.WindMgr.Winds)
        {
            System.Collections.Generic.List<byte> toWrite = new System.Collections.Generic.List<byte>();

            // Each WindData becomes one packet; speed is scaled by 1000 and the angles by 100,
            // matching ProcessWindPacket, and the casts drop fractions, so speed 7.2345 becomes
            // 7234.
            time = (uint) thisWind.chron;
            speed = (ushort) (thisWind.speed * 1000);
            dir = (ushort) (thisWind.theta * 100);
            uwLLAngle = (ushort) (thisWind.uwLLAngle * 100);
            dwLLAngle = (ushort) (thisWind.dwLLAngle * 100);

            bg.StartPacket(toWrite);
            bg.AddByte(toWrite , (byte) Wind);
            bg.AddByte(toWrite , 1);
            bg.AddBytes(toWrite , raceID);
            // BitConverter gives host byte order, and the reversal makes it big-endian on a
            // little-endian host, with indices 1-3 then holding the low three bytes; the AddBytes
            // call with 1 and 3 pairs with the 3-byte timestamp that ProcessWindPacket reads at
            // bytes 4-6.
            byte[] timeB = System.BitConverter.GetBytes(time);
            System.Array.Reverse(timeB);
            bg.AddBytes(toWrite , timeB , 1 , 3);
            bg.AddBytes(toWrite , speed);
            bg.AddBytes(toWrite , dir);
            bg.AddBytes(toWrite , uwLLAngle);
            bg.AddBytes(toWrite , dwLLAngle);
            bg.EndPacket(toWrite);

            bg.WritePacket(toWrite);
        }
    }

    protected override void WriteBoatPackets(BinaryGenerator bg , YachtRace race)
    {
        ushort raceID = (ushort) race.ID;

        ushort boatID;
        uint time;
        uint x;
        uint y;
        ushort z;
        ushort theta;
        ushort heel;
        ushort pitch;
        byte sails;
        byte status;
        ushort speed;
        uint distToLeader;

        foreach(YachtWrapper thisYacht in race.Yachts)
        {
            boatID = (ushort) thisYacht.contr.ID;

            foreach(PosRotTime thisPosition in thisYacht.contr.Positions)
            {
                // Reduce hack.  For every OTHER video frame, this test will fail
                // and no packet will be written.
                if(!Reduce || Mathf.Approximately(thisPosition.chron % 2f , 0f) || Mathf.Abs(( thisPosition.chron % 2f ) - 2f) <= StartupConfig.Instance.writeoutTimeMargin)
                {
                    // With Reduce on, the test above keeps chron values whose remainder mod 2 is
                    // near 0 or within writeoutTimeMargin of 2 (10.0 or 11.99 with a margin of
                    // 0.02, but not 11.0); positions more than 305 before the race start are
                    // skipped as well.
                    if(thisPosition.chron > race.RaceTimeLink.raceStartTime - 305f)
                    {
                        // Only datapoints are written, interpolated values are skipped.
                        if(thisPosition.dataPnt)
                        {
                            System.Collections.Generic.List<byte> toWrite = new System.Collections.Generic.List<byte>();

                            // Scaled as ProcessBoatPacket expects: time in hundredths, X and Y
                            // times 1000 plus 2147483648 so that negative values fit an unsigned
                            // field, height times 1000 plus 32768, and heel and pitch shifted by
                            // 180 before scaling by 100.
                            time = (uint) (thisPosition.chron * 100f);
                            x = (uint) (thisPosition.positionX * 1000f + 2147483648f);
                            y = (uint) (thisPosition.positionY * 1000f + 2147483648f);
                            z = (ushort) (thisPosition.positionZ * 1000f + 32768f);
                            theta = (ushort) (thisPosition.theta * 100);
                            heel = (ushort) ((thisPosition.heelAng + 180f) * 100);
                            pitch = (ushort) (( thisPosition.pitch + 180f ) * 100);
                            sails = thisPosition.sails;
                            status = (byte) thisPosition.status;
                            speed = (ushort) (thisPosition.speed * 100);
                            distToLeader = (uint) (thisPosition.distToLeader * 1000);

                            byte[] distToLeaderBytes = System.BitConverter.GetBytes(distToLeader);
                            System.Array.Reverse(distToLeaderBytes);

                            bg.StartPacket(toWrite);
                            bg.AddByte(toWrite , (byte) Boat);
                            // Version byte 2; the speed in hundredths and the low three bytes of
                            // the distance to leader in thousandths follow the status byte.
                            bg.AddByte(toWrite , 2);
                            bg.AddBytes(toWrite , raceID);
                            bg.AddBytes(toWrite , boatID);
                            bg.AddBytes(toWrite , time);
                            bg.AddBytes(toWrite , x);
                            bg.AddBytes(toWrite , y);
                            bg.AddBytes(toWrite , z);
                            bg.AddBytes(toWrite , theta);
                            bg.AddBytes(toWrite , heel);
                            bg.AddBytes(toWrite , pitch);
                            bg.AddByte(toWrite , sails);
                            bg.AddByte(toWrite , status);
                            bg.AddBytes(toWrite , speed);
                            bg.AddBytes(toWrite , distToLeaderBytes , 1 , 3);
                            bg.EndPacket(toWrite);

                            bg.WritePacket(toWrite);
                        }
                    }
                }
            }
        }
    }

    protected override void WriteRoundingTimePackets(BinaryGenerator bg , YachtRace race)
    {
        ushort raceID = (ushort) race.ID;
        ushort boatID;
        byte markID;
        uint roundTime;

        foreach(YachtWrapper thisYacht in race.Yachts)
        {
            boatID = (ushort) thisYacht.contr.ID;
            float[] times = thisYacht.contr.getMarkTimes();
            for(int markLoop = 0 ; markLoop < times.Length ; markLoop++)
            {
                // no rounding time for this boat and mark
                if(times [ markLoop ] == 100000f)
                {
                    continue;
                }
                System.Collections.Generic.List<byte> toWrite = new System.Collections.Generic.List<byte>();

                // The mark ID is the index into getMarkTimes written as one byte, and the time is
                // in hundredths, so 62.5 becomes 6250.
                markID = (byte) markLoop;
                roundTime = (uint) (times [ markLoop ] * 100);

                bg.StartPacket(toWrite);
                bg.AddByte(toWrite , (byte) RoundingTime);
                bg.AddByte(toWrite , 1);
                bg.AddBytes(toWrite , raceID);
                bg.AddBytes(toWrite , boatID);
                bg.AddByte(toWrite , markID);
                bg.AddBytes(toWrite , roundTime);
                bg.EndPacket(toWrite);

                bg.WritePacket(toWrite);
            }
        }
    }

    protected override void WriteBuoyPackets(BinaryGenerator bg , YachtRace race)
    {
        ushort raceID = (ushort) race.ID;
        byte markRace = 1;
        ushort markID;
        byte model;
        ushort state;
        uint time;
        uint x;
        uint y;
        ushort theta;
        int firstLeg = 0;
        int lastLeg = 0;

        foreach(BuoyWrapper thisBuoy in race.Buoys)
        {
            // The model and the visible leg range belong to the buoy and are repeated in each of
            // its position packets.
            markID = (ushort) thisBuoy.contr.ID;
            model = (byte) thisBuoy.contr.model;
            firstLeg = thisBuoy.contr.firstLegVisible;
            lastLeg = thisBuoy.contr.lastLegVisible;

            foreach(BuoyPosRotTime thisPosition in thisBuoy.contr.Positions)
            {
                // see Boat Position for description of hack
                if(!Reduce || Mathf.Approximately(thisPosition.chron % 2f , 0f) || Mathf.Abs(( thisPosition.chron % 2f ) - 2f) <= StartupConfig.Instance.writeoutTimeMargin || ( ( thisPosition.state & 1 ) == 0 ))
                {
                    // On top of the Reduce test used for boats, any position whose state has bit 0
                    // clear is always written.
                    System.Collections.Generic.List<byte> toWrite = new System.Collections.Generic.List<byte>();

                    state = (ushort) thisPosition.state;
                    time = (uint) (thisPosition.chron * 100);
                    x = (uint) (thisPosition.positionX * 1000f + 2147483648f);
                    y = (uint) (thisPosition.positionY * 1000f + 2147483648f);
                    // A negative heading is written as 0 because the field is unsigned.
                    theta = (thisPosition.theta >= 0) ? (ushort) (thisPosition.theta * 100) : (ushort) 0;

                    bg.StartPacket(toWrite);
                    bg.AddByte(toWrite , (byte) Mark);
                    bg.AddByte(toWrite , 1);
                    bg.AddBytes(toWrite , raceID);
                    bg.AddBytes(toWrite , markID);
                    bg.AddBytes(toWrite , state);
                    bg.AddByte(toWrite , model);
                    bg.AddBytes(toWrite , time);
                    bg.AddBytes(toWrite , x);
                    bg.AddBytes(toWrite , y);
                    bg.AddBytes(toWrite , theta);
                    bg.AddByte(toWrite , (byte) firstLeg);
                    bg.AddByte(toWrite , (byte) lastLeg);
                    bg.EndPacket(toWrite);
                    bg.WritePacket(toWrite);
                }
            }
        }
    }

    protected override void WriteAdvantageLinePackets(BinaryGenerator bg , YachtRace race)
    {
    }

    protected override void WritePenaltyPackets(BinaryGenerator bg , YachtRace race)
    {
        ushort raceID = (ushort) race.ID;
        ushort boatID;
        uint time;
        byte penaltyNumber;
        byte penaltyType;
        uint distance;
        ushort angle;

        foreach(YachtWrapper thisYacht in race.Yachts)
        {
            boatID = (ushort) thisYacht.contr.ID;
            foreach(Penalty thisPenalty in thisYacht.contr.penalties.PenList)
            {
                System.Collections.Generic.List<byte> toWrite = new System.Collections.Generic.List<byte>();

                // Every penalty in each yacht's list is written. Time is scaled by 10 and distance
                // by 1000, and after the big-endian reversal the AddBytes calls with 1 and 3 pair
                // with the 24-bit fields that ProcessPenaltyPacket reads.
                time = (uint) (thisPenalty.timePen * 10);
                penaltyNumber = (byte) thisPenalty.number;
                penaltyType = (byte) thisPenalty.type;
                distance = (uint) (thisPenalty.distance * 1000);
                angle = (ushort) (thisPenalty.angle * 100);

                byte[] timeB = System.BitConverter.GetBytes(time);
                System.Array.Reverse(timeB);
                byte[] distanceB = System.BitConverter.GetBytes(distance);
                System.Array.Reverse(distanceB);

                bg.StartPacket(toWrite);
                bg.AddByte(toWrite , (byte) this.Penalty);
                bg.AddByte(toWrite , 1);
                bg.AddBytes(toWrite , raceID);
                bg.AddBytes(toWrite , boatID);
                bg.AddBytes(toWrite , timeB , 1 , 3);
                bg.AddByte(toWrite , penaltyNumber);
                bg.AddByte(toWrite , penaltyType);
                bg.AddBytes(toWrite , distanceB , 1 , 3);
                bg.AddBytes(toWrite , angle);
                bg.EndPacket(toWrite);

                bg.WritePacket(toWrite);
            }
        }
    }

    protected override void WriteStateNotificationsPackets(BinaryGenerator bg , YachtRace race)
    {
    }

    protected override void WriteCourseBoundaryPackets(BinaryGenerator bg , YachtRace race)
    {
        // Races without a boundary write nothing; otherwise each stored boundary definition
        // becomes one packet.
        if(!race.Boundary)
        {
            return;
        }

        ushort raceID = (ushort) race.ID;
        uint time;
        byte numberOfPositions;
        uint cornerX, cornerZ;

        foreach(BoundaryDefinition thisBoundary in race.Boundary.history)
        {
            System.Collections.Generic.List<byte> toWrite = new System.Collections.Generic.List<byte>();

            time = (uint) (thisBoundary.Time * 100);
            // The corner count takes one byte, and each corner adds 8 bytes, X then Z, each times
            // 1000 plus 2147483648, as ProcessCourseBoundaryPacket reads them; the corner's y is
            // not sent.
            numberOfPositions = (byte) thisBoundary.Points.Length;

            bg.StartPacket(toWrite);
            bg.AddByte(toWrite , (byte) this.CourseBoundary);
            bg.AddByte(toWrite , 1);
            bg.AddBytes(toWrite , raceID);
            bg.AddBytes(toWrite , time);
            bg.AddByte(toWrite , numberOfPositions);

            // loop to add coordinates
            foreach(Vector3 thisCorner in thisBoundary.Points)
            {
                cornerX = (uint) (thisCorner.x * 1000f + 2147483648f);
                cornerZ = (uint) (thisCorner.z * 1000f + 2147483648f);

                bg.AddBytes(toWrite , cornerX);
                bg.AddBytes(toWrite , cornerZ);

            }

            bg.EndPacket(toWrite);
            bg.WritePacket(toWrite);
        }
    }

    public static string d2h(int dec)
    {
        // Uppercase hex with a 0x prefix and no padding, so 171 gives 0xAB and 5 gives 0x5.
        return "0x" + dec.ToString("X");
    }

    protected override void ProcessWindPointPacket(YachtRace race , byte[] packet , bool processForward)
    {
        // Packets under 22 bytes are logged byte by byte in hex and then dropped.
        if(packet.Length < 22)
        {
            string stringBuilder = string.Empty;

            for(int count = 0 ; count < packet.Length ; count++)
            {

                stringBuilder += d2h(packet [ count ]);
                stringBuilder += " ";
            }

            Debug.Log("WindPointPacket too short: " + stringBuilder);

            return;
        }

        // Wind point packets bypass the race ID check. Bytes 2-3 are the source ID, followed by
        // the sensor ID, the source type, a 32-bit timestamp in hundredths, two 4-byte position
        // fields at 10-17, and 16-bit speed and direction in hundredths.
        int version = packet [ 1 ];
        int sourceID = ( packet [ 2 ] << 8 ) | packet [ 3 ];
        int sensorID = packet [ 4 ];
        int sourceType = packet [ 5 ];
        float timestamp = ( packet [ 6 ] << 24 | ( packet [ 7 ] << 16 ) | ( packet [ 8 ] << 8 ) | packet [ 9 ] ) / 100f;

        byte[] floatConv = new byte[10];
        System.Array.Copy(packet , 10 , floatConv , 0 , 4);
        // The BitPosition results are divided by 10000 to give the values passed to latlon2utm.
        double latlongx = BitPosition(floatConv) / 10000f;
        System.Array.Copy(packet , 14 , floatConv , 0 , 4);
        double latlongy = BitPosition(floatConv) / 10000f;

        float speed = ( ( packet [ 18 ] << 8 ) | packet [ 19 ] ) / 100f;
        float direction = ( ( packet [ 20 ] << 8 ) | packet [ 21 ] ) / 100f;
        // Version 2 carries speed in thousandths rather than hundredths, so 1234 gives 1.234
        // instead of 12.34.
        if(version == 2)
        {
            speed /= 10f;
        }

        float x = 0f;
        float y = 0f;

        double utmXDouble = 0.0;
        double utmYDouble = 0.0;

        int zone = 0;
        int letter = 0;

        // zone and letter start at 0 and are passed by reference; the UTM easting and northing
        // come back as doubles.
        UTMConverter.latlon2utm(latlongx , latlongy , 361 , ref zone , ref letter , out utmXDouble , out utmYDouble);

        // Positions are made relative to the texture controller's offsets, then narrowed to float
        // for AddWindPointData.
        x = ( float ) ( utmXDouble - race.texContr.offsetX );
        y = ( float ) ( utmYDouble - race.texContr.offsetY );

        race.AddWindPointData(sensorID , sourceType , timestamp , x , y , direction , speed);
    }
}
