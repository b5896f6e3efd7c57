/*
 * Receives a live stream of framed binary packets over TCP, or over UDP in spectator mode, and can
 * also replay a recorded file of the same frames. A repeating Invoke of the method named by
 * streamFunction reads the socket, puts any stored leftover tail in front, and hands the bytes to
 * process33Data, which cuts them at each 16,3 terminator; a recorded file goes through
 * openBinaryFile with the same cutting loop. Each cut frame passes through processNoWrap, which
 * unescapes it, stamps heartbeat and boat-data times, rewrites some types, and forwards accepted
 * packets to StateController.processPacket. Update watches those stamps and reconnects TCP after
 * ten silent seconds.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.IO;

public class ServerData : MonoBehaviour 
{
	/// <summary>
	/// Single live instance, set in Start; a later ServerData removes itself there.
	/// </summary>
	private static ServerData instance;

	/// <summary>
	/// When set, the file parsers yield after each frame, so a recording is processed one packet
	/// per Unity frame instead of all in one frame.
	/// </summary>
	public bool yieldBinFile = false;
	/// <summary>
	/// When set, every raw read and every cut frame is logged as hex through checkLine.
	/// </summary>
	public bool checkData = false;
	public string backDataIP = "";
	public bool fastBytes = true;
	public string XmlData = string.Empty;

	public string serverStr = "data.renlevia.example";
	public string wglserver = "ws://data01.renlevia.example:8080";
	/// <summary>
	/// Overwritten from StartupConfig when a connection starts; in spectator mode it is the local
	/// UDP port that is bound, not a remote one.
	/// </summary>
	public int portNum = 4008;
	public int packetCount = 0;
	public int backDataPort = 4010;

	/// <summary>
	/// Repeat interval in seconds passed to InvokeRepeating for the polling method.
	/// </summary>
	public float ms = 0;
	public string logFilePath = "C:\\Log.txt";
	public string readFilePath = "C:\\Log221109.txt";
	/// <summary>
	/// When true, ConnectLiveStream ignores serverStr and portNum and connects to a fixed loopback
	/// endpoint instead.
	/// </summary>
	public bool local = true;
	public bool fromFile = false;
	
	/// <summary>
	/// connected is set after a successful connect; heartBeat is set by receiveHeartBeat and
	/// cleared by Update after 4 s without data; firstBoat likewise tracks boat data; EndStream
	/// clears all three.
	/// </summary>
	public bool connected = false;
	public bool heartBeat = false;
	public bool firstBoat = false;
	
	/// <summary>
	/// Keeps Update's watchdog running even in post-race or slave mode, and makes Start connect at
	/// once.
	/// </summary>
	public bool bAlwaysConnect;
	
	/// <summary>
	/// Byte count of the latest socket read, before any leftover bytes are joined in.
	/// </summary>
	public int bytesAvail;
	
	private TcpClient client = null;
	private UdpClient udpClient = null;
	private IPEndPoint udpEndpoint = null;
	
	private TcpClient backDataClient = null;
	private bool backDataCollecting = false;
	
	public TextAsset textFile;
	private string[] fileLines;
	
	/// <summary>
	/// Stamps from realtimeSinceStartup compared in Update; this clock keeps counting even when
	/// timeScale is zero.
	/// </summary>
	private float lastReceivedDataTime = 0;
	private float lastReceivedBoatTime = 0;
	private NetworkStream stream = null;
	private NetworkStream backDataStream = null;
	private WWW www;
	/// <summary>
	/// Unterminated tail of the previous read, prepended to the next read by GetStream33; EndStream
	/// drops it so old bytes never join a new connection's data.
	/// </summary>
	private byte[] remainingBytes;
	
	StateController stateLink;
	StartupConfig configLink;
	
	private bool loadingPostRace = false;

	/// <summary>
	/// Destination-index table for UnScramble, one row chosen by key mod 8; each row holds 0 to 17
	/// exactly once with 0 and 6 in their own places, so every output slot other than 0 and 6 is
	/// filled once.
	/// </summary>
	private int[][] arr = new int[][] {
		new int[] {0,9,2,16,12,15,6,4,13,1,7,5,14,3,10,8,17,11},
		new int[] {0,17,15,2,16,5,6,14,9,3,13,10,11,1,8,4,12,7},
		new int[] {0,2,11,7,17,8,6,9,15,10,1,13,3,14,5,12,16,4},
		new int[] {0,12,9,1,8,13,6,7,14,4,17,16,2,10,11,3,15,5},
		new int[] {0,5,12,4,13,16,6,1,3,11,8,2,10,15,7,17,14,9},
		new int[] {0,13,7,5,3,14,6,12,4,17,10,11,1,8,16,9,2,15},
		new int[] {0,10,5,11,9,4,6,3,17,12,14,1,8,7,2,15,13,16},
		new int[] {0,7,17,14,11,1,6,5,10,15,4,9,12,16,13,2,8,3}
		};
	
	/// <summary>
	/// Name of the polling method used by InvokeRepeating and CancelInvoke; it must match a method
	/// on this component.
	/// </summary>
	public string streamFunction = "GetStream33";
	
	public static ServerData Instance
	{
		get { return instance; }
	}
	
	/// <summary>
	/// Runs before Start, so both links exist even on a duplicate that is about to remove itself.
	/// </summary>
	private void Awake()
	{	
		stateLink = this.GetComponent<StateController>();
		configLink = GameObject.FindWithTag("StartupConfig").GetComponent<StartupConfig>();
	}

	// Use this for initialization
	void Start () 
	{
		
		if(instance)
		{
			Debug.LogError("Duplicate attempt to create ServerData Instance");
			// Only this component is destroyed, not its GameObject.
			Destroy(this);
			return;
		}
		instance = this;
		
		if(bAlwaysConnect){
			StartLive();
		}
	}
	
	public void startPushLive()
	{
		StartLive();
	}
	
	public void StartLive()
	{
		// A slave never opens a socket here.
		if(stateLink.bRunningSlave){
			return;
		}
		if(configLink != null && configLink.startSpectator) {
			ConnectSpectatorStream();
		}else{	
			ConnectLiveStream();
		}
	}
	
	public void EndLive()
	{
		// Both polls are cancelled before the sockets close, so no scheduled read runs against a
		// closed stream.
		CancelInvoke(streamFunction);
		CancelInvoke("GetBackDataStream");
		EndStream();
		EndBackDataStream();
	}
	
	public bool gettingBackData(){
		return backDataCollecting;
	}
	
	public void ConnectBackData()
	{
			// A separate TCP connection with a 1 MB receive buffer; the 50 ms send and receive
			// timeouts make a blocking call on it give up quickly.
			backDataClient = new System.Net.Sockets.TcpClient();
			backDataClient.ReceiveBufferSize = 1024 * 1024;  // 1 mb buffer
			backDataClient.SendTimeout = 50;
			backDataClient.ReceiveTimeout = 50;
			backDataClient.NoDelay = true;

			try{	
				backDataClient.Connect(backDataIP, backDataPort);
				if(backDataClient.Connected){
					Debug.Log("Client BackData Status Connected: " + backDataClient.Connected); 
				}
				
			}catch(Exception e){
				// A failed connect returns before the poll is scheduled, so backDataCollecting is
				// not set.
				Debug.Log("Can't connect to backData server " + backDataIP);
				return;
			}
			// The first poll comes 0.5 s later, after backDataStream has been assigned below in
			// this same call.
			InvokeRepeating("GetBackDataStream", 0.5f, 0.01f);
			backDataStream = backDataClient.GetStream();
			backDataCollecting = true;
		
	}
	
	/// <summary>
	/// Binds a UDP socket on every local address at portNum and listens; serverStr is only copied
	/// and logged, and no remote peer is contacted.
	/// </summary>
	private void ConnectSpectatorStream()
	{
		Debug.Log("Starting Local UDP");
		CancelInvoke(streamFunction);
		EndStream();

                if(configLink != null) {
			serverStr = configLink.spectatorServerIP;
			portNum = configLink.spectatorPort;
                }

            try
            {
                if(udpClient != null) udpClient.Close();
                udpClient = new UdpClient();
                // With IPAddress.Any, datagrams from any sender to this port are accepted;
                // GetStream33 passes udpEndpoint by ref, so after a receive it holds the last
                // sender.
                udpEndpoint = new IPEndPoint(IPAddress.Any, portNum);
                udpClient = new UdpClient(udpEndpoint);
                connected = true;
            }catch(Exception e){
                Debug.Log("Can't start udp connection " + serverStr + ":" + portNum + " " + e);
                return;
            }
                // Polling starts only once the bind has succeeded.
                InvokeRepeating(streamFunction, 0.5f, ms);
	}

	public void ConnectLiveStreamWGL()
	{
		Debug.Log("Starting Stream WEBGL");
		StartCoroutine(StartStreamWGL());
	}

	IEnumerator StartStreamWGL()
	{
		yield break;
	}
	
	/// <summary>
	/// Closes any previous connection first, then opens TCP to the configured server; Update also
	/// uses it as the reconnect path, so it may run many times.
	/// </summary>
	public void ConnectLiveStream()
	{
		Debug.Log("Internally trying to connect to Live Stream");
		CancelInvoke(streamFunction);
		EndStream();

		if(configLink != null) {
			serverStr = configLink.Server;
			portNum = configLink.Port;
		}

		client = new System.Net.Sockets.TcpClient();
		// 64 KB receive buffer; NoDelay turns off Nagle's algorithm on this socket.
		client.ReceiveBufferSize = 1024 * 64;
		client.NoDelay = true;

		try{
			if(local == true){
				client.Connect("127.0.0.1", 8000);
			}else{
				client.Connect(serverStr, portNum);
			}

			if(client.Connected){
				Debug.Log("Client Status Connected: " + client.Connected); 
				connected = true;
			}
			
		}catch(Exception e){
			// A failed connect leaves no poll scheduled; Update retries after its ten-second
			// silence.
			Debug.Log("Cannot connect to server: " + serverStr + ":" + portNum + " " + e.Message); 
			return;
		}

		// Scheduling before GetStream works because the first read comes 0.5 s later, after stream
		// is set in this same call.
		InvokeRepeating(streamFunction, 0.5f, ms);

		stream = client.GetStream();
	}
	
	/// <summary>
	/// Stops live polling and closes the socket without loading a file.
	/// </summary>
	public void prepareLoadPostRace(){
		CancelInvoke(streamFunction);
		EndStream();
	}
	
	public void LoadPostRace(string dataFile) {
		CancelInvoke(streamFunction);
		EndStream();

		// Load binary file
		try{
			StartCoroutine(openBinaryFile(dataFile));
		}catch(Exception e){
			Debug.Log(e);
		}
	}
	
	public bool isLoadingPostRace() {
		return loadingPostRace;
	}
	
	public float getBinaryFileDLProg(){
		if(www != null) {
			if(configLink.fileDLDivisor == 2) { // hardcoded backup if 2 package download
				Debug.Log("www divisor progress: " + (((www.progress*0.5f) + configLink.fileDLProg)));
				return ((www.progress*0.5f) + configLink.fileDLProg);
			} else {
				return www.progress; // single package, return www progress
			}
		} else {
			return stateLink.fileDLProg;
		}
	}

	public IEnumerator openBinaryFile (string dataFile)
	{	
		// POSTRACE also turns off Update's reconnect watchdog while the file loads, unless
		// bAlwaysConnect is set.
		StateController.Instance.runMode = StateController.POSTRACE;
		StateController.Instance.postRaceState = "BINARYLOADING";

		Debug.Log("DatFile: " + dataFile);
		byte[] data;
		
		// A Resources path drops its first 10 characters and its last 4, so Resources/race.dat
		// becomes race, which is loaded as a TextAsset's bytes.
		if (dataFile.StartsWith("Resources")) {
			string newDataFile = dataFile.Substring(10,dataFile.Length-14);
			data = ((TextAsset)Resources.Load(newDataFile, typeof(TextAsset))).bytes;
			
		} else {
	
			loadingPostRace = true;
			int downloadAttempts = 0;
			// Only errors whose text contains timed are retried, up to five attempts; any other
			// error stops post-race mode and ends the coroutine, and success sets the count to 10
			// to leave the loop.
			while(downloadAttempts < 5) {
				www = new WWW(dataFile);
				
				while(!www.isDone){
					// Download progress is mapped onto 0.2 to 1.0 of the loading bar, so half
					// downloaded shows 0.6.
					StateController.Instance.coroutineProgress = 0.2f + 0.8f*www.progress;
					if(UI_MainMenuHandler.Instance != null) {
						UI_MainMenuHandler.Instance.setHardLoadingDetails( "Loading Data...", 0.2f + 0.8f*www.progress );
					} else {
						NGUI_MainMenuHandler.Instance.setHardLoadingDetails( "Loading Data...", 0.2f + 0.8f*www.progress );
					}
					yield return null;
				}
				
				yield return www;
				if(www.error != null){
					Debug.Log("E:\tGetBinaryFileError " + www.error);
					if(www.error.Contains("timed"))
					{
						downloadAttempts++;
					} else {
						stateLink.runModeSharedBreak("Failed downloading binary file");
						yield break;
					}
				}else{//bail
					downloadAttempts = 10;
				}
				
			}
			
			Debug.Log("Binary Data file loaded");
			
			data = www.bytes;
			StateController.Instance.postRaceState = "NULL";
			if(UI_MainMenuHandler.Instance != null) {
				UI_MainMenuHandler.Instance.mainMenuState = false;
			} else {
				NGUI_MainMenuHandler.Instance.mainMenuState = false;
			}
		}

		if(UI_MainMenuHandler.Instance != null) {
			UI_MainMenuHandler.Instance.setHardLoadingDetails("Processing Data...",1.0f);
		} else {
			NGUI_MainMenuHandler.Instance.setHardLoadingDetails("Processing Data...", 1f );
		}
		yield return null;

		// Frames are cut as in process33Data: the search starts four bytes past a frame's start, a
		// 16,16 pair is skipped whole so an escaped 16 never ends a frame, and 16,3 ends it with
		// idx on the byte after the 3.
		int zeroIdx = 0;
		int idx = 0;
		for(; zeroIdx < (data.Length-4); )
		{
			idx = zeroIdx + 4;
			bool bPacketEnd = false;
			while(!bPacketEnd)
			{
				if( idx+1 < (data.Length-1) )
				{
					//looking for 16 16, 16, 3 the end of packet
					if(data[idx] == 16 && data[idx+1] == 16) {
						idx += 2;
					} else if( data[idx] == 16 && data[idx+1] == 3) {
						idx += 2;
						bPacketEnd = true;
					} else {
						idx += 1;
					}
					if(idx > (data.Length-1))
					{
						// Running past the data ends the whole load here, so the camera mode below
						// is not set.
						Debug.Log("Exiting - idx: " + idx);
						loadingPostRace = false;
						bPacketEnd = true;
						yield break;
					}
				}else{
					// With fewer than two bytes left to test, the rest of the data becomes the
					// last frame.
					idx = data.Length-1;
					bPacketEnd = true;
				}
			}
			
			// The slice runs from zeroIdx through idx inclusive, so it holds the byte after the 3
			// and the next frame starts on that same byte; Strip2 later drops the first byte.
			// Example: zeroIdx 0 with 16,3 at 8 and 9 gives idx 10 and an 11-byte slice.
			byte[] retData = new byte[1+(idx-zeroIdx)];
			for(int a=0; a <= (idx-zeroIdx); a++) //1 extra for total byte count
			{
				retData[a] = data[zeroIdx + a];
			}
			zeroIdx = idx;
			if(checkData) checkLine(retData);
			processNoWrap(retData, true);
			if(yieldBinFile) yield return null;
		}
		loadingPostRace = false;	
		if(CameraManager.Instance != null) CameraManager.Instance.setCameraMode(3);
		Debug.Log("LoadBinaryFile Complete");
	}
	
		/// <summary>
		/// Same cutting loop for bytes already in memory; an overrun is clamped to the last byte
		/// and parsing carries on, and neither run mode nor camera mode is set.
		/// </summary>
		public IEnumerator openBinaryFile(byte[] data)
		{
			StateController.Instance.postRaceState = "BINARYLOADING";
			if(UI_MainMenuHandler.Instance != null) {
				UI_MainMenuHandler.Instance.setHardLoadingDetails("Processing Data...", 1f);
			} else {
				NGUI_MainMenuHandler.Instance.setHardLoadingDetails("Processing Data...", 1f);
			}

			yield return null;

			int zeroIdx = 0;
			int idx = 0;
			for(; zeroIdx < (data.Length-4); )
			{
				idx = zeroIdx + 4;
				bool bPacketEnd = false;
				while(!bPacketEnd)
				{
					if( idx+1 < (data.Length-1) )
					{
						//looking for 16 16, 16, 3 the end of packet
						if(data[idx] == 16 && data[idx+1] == 16) {
							idx += 2;
						} else if( data[idx] == 16 && data[idx+1] == 3) {
							idx += 2;
							bPacketEnd = true;
						} else {
							idx += 1;
						}
						if(idx > (data.Length-1))
						{
							idx = data.Length-1;
							loadingPostRace = false;
							bPacketEnd = true;
						}
					}else{
						idx = data.Length-1;
						bPacketEnd = true;
					}
				}
				
				byte[] retData = new byte[1+(idx-zeroIdx)];
				for(int a=0; a <= (idx-zeroIdx); a++) //1 extra for total byte count
				{
					retData[a] = data[zeroIdx + a];
				}
				zeroIdx = idx;
				if(checkData) checkLine(retData);
				processNoWrap(retData, true);
				if(yieldBinFile) yield return null;
			}
			loadingPostRace = false;	
		Debug.Log("LoadBinaryFile Complete");	
		}

	/// <summary>
	/// Any accepted packet refreshes the data clock and sets heartBeat.
	/// </summary>
	void receiveHeartBeat()
	{
		lastReceivedDataTime = Time.realtimeSinceStartup;
		heartBeat = true;
	}
	
	void flagBoatData()
	{
		lastReceivedBoatTime = Time.realtimeSinceStartup;
		firstBoat = true;
	}
	
	
	/// <summary>
	/// Refreshes the clock only, leaving heartBeat unchanged.
	/// </summary>
	private void receiveServerHeartBeat()
	{
		lastReceivedDataTime = Time.realtimeSinceStartup;
	}

	// Update is called once per frame
	void Update () 
	{
		// The watchdog runs only while live and not a slave, unless bAlwaysConnect keeps it on.
		if((stateLink.getRunMode() != StateController.POSTRACE && !stateLink.bRunningSlave) || bAlwaysConnect) {

			//check first boat time
			float sinceBoatData = Time.realtimeSinceStartup - lastReceivedBoatTime;
			if(sinceBoatData > 4) {
				firstBoat = false;
			}
			
			float sinceData = Time.realtimeSinceStartup - lastReceivedDataTime;
			if(sinceData > 4)
			{
				heartBeat = false;
			}
			
			// Resetting the clock first means a failed reconnect is retried only after another 10
			// s; spectator UDP is never restarted here.
			if(sinceData > 10)
			{
				lastReceivedDataTime = Time.realtimeSinceStartup;
				if( configLink == null || !configLink.startSpectator) {
					Debug.Log("Restarting Client ");
					ConnectLiveStream();
				}
			}
		}
	}
	
	/// <summary>
	/// Unescapes one cut frame, sorts it by its first byte, and forwards it to StateController
	/// unless the type is unlisted or is one of the clock-only types 160, 96 and 111, which return
	/// early. An exception from Strip2, such as on a slice shorter than three bytes, drops the
	/// frame.
	/// </summary>
	public void processNoWrap(byte[] packet, bool addForward)
	{
		byte[] theData;
		try{
			theData = Strip2(packet);
		}catch(Exception e){
			Debug.Log("Packet error strip2: ");
			return;
		}

		if(theData.Length == 0)
		{
			return;
		}
		else
		{
			switch(theData[0])
			{
				case 0:
				case 1:
				case 2:
				case 3:
				case 4:
					receiveHeartBeat();
					break;
				case 145:
					// Needs five bytes; the rewrite keeps 145 and copies from byte 4 onward, so a
					// 10-byte frame becomes 7 bytes, with bytes 4 to 8 in slots 1 to 5 and slot 6
					// left zero.
					if(theData.Length < 5) return;
					receiveHeartBeat();
					byte[] sdata145 = new byte[theData.Length-3];
					sdata145[0] = 145;
					System.Array.Copy(theData,4,sdata145,1,sdata145.Length-2);
					theData = sdata145;
					break;
				case 149: 
					receiveHeartBeat();
					break;
				case 221: 
				receiveHeartBeat();
				flagBoatData();
					break;	
				case 46:
				receiveHeartBeat();
					break;	
				case 47:
				receiveHeartBeat();
					break;	
				case 224:
					// This type and 207 below are unscrambled into fixed 18-byte packets with a
					// new first byte, 208 or 192; shorter frames are dropped and bytes past index
					// 17 are ignored.
					if(theData.Length < 18) return;
					theData = UnScramble(theData, 208);
					receiveHeartBeat();
					flagBoatData();
					break;	
				case 207:
					if(theData.Length < 18) return;
					theData = UnScramble(theData, 192);
					receiveHeartBeat();
					flagBoatData();
					break;
			case 163:
			case 211:
			case 210:
			case 209:
			case 208:
				case 192: //binary data as well
					receiveHeartBeat();
					flagBoatData();
					break;	
				case 177: 
				case 178:
				case 179:
				case 180:
				case 181:
				case 190:
				case 182:
				case 184:
				case 185:
				case 164:
				case 165:
				case 166:
				case 167:
				case 168:
				case 169:
				case 193:
				case 194:
				case 195:
				case 196:
				case 197:
				case 198:
				case 199:
				case 200:
				case 161:
				case 162:
					receiveHeartBeat();
					break;
				case 160: 
                                        case 96:
					receiveHeartBeat();
					receiveServerHeartBeat();
					return;
				case 111:
					receiveServerHeartBeat();
					return;
                                        case 186:
                                            receiveHeartBeat();
                                            break;
				default:
					return;
			}
		}

		// Nothing is forwarded until StateController has a run mode.
		if(stateLink.getRunMode() != StateController.MODENOTSET) stateLink.processPacket(theData, addForward);
	}
	
	private void OnApplicationQuit()
	{
		EndStream();
		EndBackDataStream();
	}
	

	/// <summary>
	/// Also closes the spectator UDP socket, which EndStream leaves open.
	/// </summary>
	private void EndBackDataStream()
	{	
		try{
			backDataCollecting = false;
			if(backDataStream != null) backDataStream.Close();
			if(backDataClient != null) backDataClient.Close();
			
			if(udpClient != null) udpClient.Close();

		}
		catch(Exception e){
			Debug.Log(e);
		}
	}

	public void InputXmlData(string xml){
	}
	private void EndStream()
	{	
		try{
			remainingBytes = null;
			if(stream != null) stream.Close();
			if(client != null) client.Close();
			connected = false;
			heartBeat = false;
			firstBoat = false;
		}
		catch(Exception e){
			Debug.Log(e);
		}
	}

	private void printLine(string text)
	{
		// Appends one line to the GUIText on this same GameObject.
		GUIText g = GetComponent<GUIText>();
		g.text += text + "\n";
	}
	
	/// <summary>
	/// Uppercase hex with a 0x prefix; for example 255 gives 0xFF.
	/// </summary>
	public static string d2h(int dec)
	{
		return "0x" + dec.ToString("X");
	}
	
	/// <summary>
	/// Copies bytes from index 2 into an array eight shorter than the packet, skipping the second
	/// byte of each 16,16 pair; a 10-byte packet with no pairs yields bytes 2 and 3.
	/// </summary>
	private byte[] Strip1(byte[] packet)
	{
		int idx = 0;
		byte[] stripPack = new byte[packet.Length-8];
		for(int i=0; i < stripPack.Length; i++)
		{
			stripPack[i] = packet[i+2+idx];
			//if 16 16 found, skip the second one.
			if(packet[i+2+idx] == 16 && packet[i+3+idx] == 16)
			{
				idx++;
			}
		}
		return stripPack;
	}
	
	
	/// <summary>
	/// Copies from index 1 into an array three shorter than the packet, dropping the second byte of
	/// each 16,16 pair and stopping early if the source runs out. Example: x,1,2,3,16,3,y gives
	/// 1,2,3,16.
	/// </summary>
	private byte[] Strip2(byte[] packet)
	{
		int idx = 0;
		int subidx = 0;
		byte[] stripPack = new byte[packet.Length-3];
		for(idx=0; idx < stripPack.Length; ++idx)
		{
			if(idx+1+subidx >= packet.Length){
				break;
			}

			stripPack[idx] = packet[idx+1+subidx];
			//if 16 16 found, skip the second one.
			if(idx+2+subidx < packet.Length && packet[idx+1+subidx] == 16 && packet[idx+2+subidx] == 16)
			{
				subidx++;
			}
		}
		return stripPack;
	}
	
	public static void checkLine(byte[] data)
	{
		string printLine = string.Empty;
		for (int a = 0; a < data.Length; ++a)
		{
			printLine += d2h(data[a]) + " ";
		}
		Debug.Log("packet: " + printLine);
	}
	
	/// <summary>
	/// Byte 6 of the input is the key: it stays in place, selects row key mod 8 of arr, and is
	/// XORed off every other byte from 1 to 17, each of which goes to the slot that row names. With
	/// key 13, row 5 sends input byte 1, XORed with 13, to slot 13.
	/// </summary>
	private byte[] UnScramble(byte[] d0, byte id)
	{
		byte[] du = new byte[18];
		du[0] = id;
		du[6] = d0[6];
		int idx = d0[6] % 8;
		for(int i=1; i < 18; i++)
		{
			if(i!=6) du[arr[idx][i]] = (byte)(d0[i] ^ d0[6]);
		}
		return du;
	}

	/// <summary>
	/// Pushed bytes are parsed only while StateController reports live mode; process33Data may
	/// store an unterminated tail, but only GetStream33 puts that tail in front of new data.
	/// </summary>
	public void pushLiveData(byte[] thisData){
		if(StateController.Instance.isLive()){
			process33Data(thisData);
		}
	}
	
	/// <summary>
	/// One poll reads a datagram, or everything the TCP socket has waiting, puts the stored tail in
	/// front, and parses it; in slave mode the bytes go to nativeProxy unparsed.
	/// </summary>
	private void GetStream33()
	{
		byte[] data;
		
		if(configLink != null && configLink.startSpectator) {
			if(udpClient.Available <= 3) return;
			Debug.Log("Connecting to UDP:" + udpEndpoint.ToString() + " bytes: " + udpClient.Available);

			data = udpClient.Receive(ref udpEndpoint);
			bytesAvail = data.Length;
			if(bytesAvail < 4){
				return;//not enough data
			}
		} else {
			// Three or fewer waiting bytes are left in the socket until a later poll.
			if(client.Available <= 3) return;
			data = new byte[client.Available]; //define as socket available
			bytesAvail = stream.Read(data, 0, data.Length);
		}

		// Bytes left from an earlier read (an unterminated frame kept by process33Data) are put in
		// front of the new data.
		if(remainingBytes != null) {

			byte[] fulldata = new byte[remainingBytes.Length+data.Length];

			try {
				Array.Copy(remainingBytes, fulldata, remainingBytes.Length);
				Array.Copy(data, 0, fulldata, remainingBytes.Length, data.Length);
				data = fulldata;
			} catch(Exception e){
				Debug.Log(e.Message);
			}
			remainingBytes = null;
		}

		if(!StateController.Instance.bRunningSlave){
			process33Data(data);
		}else{
			nativeProxy.Instance.bounceLiveData(data);
		}

	}

	/// <summary>
	/// Cuts live bytes into frames like the file loader, but stops and stores the unfinished tail
	/// in remainingBytes for the next read to complete.
	/// </summary>
	private void process33Data(byte[] data)
	{
		if(checkData) checkLine(data);
		
		int zeroIdx = 0;
		int idx = 0;
		// Unlike the file loop, this runs until one byte is left, so a short final fragment still
		// reaches the tail check.
		for(; zeroIdx < (data.Length-1); )
		{
			idx = zeroIdx + 4;
			
			bool bPacketEnd = false;
			while(!bPacketEnd)
			{
				if( idx+1 < (data.Length-1) )
				{
					//looking for 16 16, 16, 3 the end of packet
					if(data[idx] == 16 && data[idx+1] == 16) {
						idx += 2;
					} else if( data[idx] == 16 && data[idx+1] == 3) {
						idx += 2;
						bPacketEnd = true;
					} else {
						idx += 1;
					}

					if(idx > (data.Length-1))
					{
					        Debug.Log("Exiting - idx: " + idx);
						loadingPostRace = false;
						bPacketEnd = true;
					}

				}else{
					// A tail without its 16,3 is kept for the next read to complete; a 16,3 that is the
					// frame's own start or follows an escaped 16 does not end it.
					if(data[data.Length-2] != 16 || data[data.Length-1] != 3 || idx > data.Length || (idx == data.Length-1 && idx > zeroIdx+4)){
						remainingBytes = new byte[data.Length-zeroIdx];
						Array.Copy(data, zeroIdx, remainingBytes, 0, remainingBytes.Length);
						return;
					}
					// Here the data ends with 16,3, so the frame closes on the last byte and
					// zeroIdx lands at the end, which stops the loop.
					idx = data.Length-1;
					bPacketEnd = true;
				}
			}
			
			byte[] retData = new byte[1+(idx-zeroIdx)];
			for(int a=0; a <= (idx-zeroIdx); a++) //1 extra for total byte count
			{
				retData[a] = data[zeroIdx + a];
			}
			zeroIdx = idx;
			if(checkData) checkLine(retData);
			processNoWrap(retData, true);
				
		}
		// A lone final 16 may be the first half of an escape or terminator, so it is kept for the
		// next read.
		if(zeroIdx == data.Length-1 && data[zeroIdx] == 16) remainingBytes = new byte[] {16};

	}
}
