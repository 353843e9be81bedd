namespace Drasavo.IO.NMEA.Exec
{
	using Instruments;
	using IEC61162;
	using Constants = IEC61162.Constants;
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Threading;
	using System.Text;
	using System.Linq;
	using System.Net;
	using System.Net.NetworkInformation;
	using System.Net.Sockets;
	using System.IO;
	using System.Threading.Tasks;
	using Drasavo.Quamero;
	using Data;
	using Data.Navigation;
	using Data.DownLoad;
	using Data.ENC.SQLDB;
	using Data.VoyagePlan;
	using Data.IHO;
	using Data.VoyagePlan.DB;
	using Data.General;
	using DataModel;
	using AlarmHandling;
	using static IO.NMEA.IEC61162.BinaryMessageBuilder;
	using System.IO.Compression;

	public partial class QuameroSync : IQuameroSync
	{
		#region Global Variables
		private bool sending;
		public static string DestID = Constants.NoIDentifier;
		Drasavo.IO.NMEA.DataModel.IDBManager db;

		#endregion

		public ConcurrentQueue<byte[]> InMsgQueue = new ConcurrentQueue<byte[]>();
		public ConcurrentQueue<SyncFile> InFileQueue = new ConcurrentQueue<SyncFile>();
		public ConcurrentQueue<string> OutFileQueue = new ConcurrentQueue<string>();
		public ConcurrentQueue<BinaryImageMessage> OutMsgQueue = new ConcurrentQueue<BinaryImageMessage>();
		public ConcurrentBag<BinaryImageMessage> ResendList = new ConcurrentBag<BinaryImageMessage>();
		private ConcurrentQueue<int> SequenceID = new ConcurrentQueue<int>();

		private AbstractSQLDBManager encDB;
		private string rootFolder;
		bool isRunning = false;
		string ipAddressIn;
		string ipAddressOut;
		int port;
		IPAddress ipAddIn;
		IPAddress ipAddOut;
		UdpClient udpc; //Udp client object
		Thread dataThread;
		Thread processFileThread;  // Process files put into queue

		private ConcurrentDictionary<IS57ENC, ConcurrentBag<string>> requestedFileDictionary = new ConcurrentDictionary<IS57ENC, ConcurrentBag<string>>();
		public static Func<bool> OnImportVesselConfigConfirmation { get; set; }

		/// <summary>
		/// Binary message parser
		/// </summary>
		public BinaryMessageBuilder BinaryMessageBuilder { get; private set; }

		public QuameroSync(Drasavo.IO.NMEA.DataModel.IDBManager db
			, AbstractSQLDBManager encDB
			, RouterConfig config)
		{
			this.db = db;
			this.encDB = encDB;
			this.rootFolder = this.encDB.FolderLookup.RootFolder;
			this.TransmissionTimer = 200;
			this.TransmissionGroupCount = 50;
			this.ipAddressOut = config.QuameroSyncMulticastAddress;
			this.ipAddressIn = config.QuameroSyncMulticastAddress;
			this.port = config.DataTransferPort;
			this.Name = "Quamero Sync";
			UsbVolumeLoader = new ENCVolumeLoader(this.encDB.VolumeLoader, encDB);
		}

		/// <summary>
		/// Automatically send file for every Voyage Plan Sync or File Sync events
		/// </summary>
		public bool AutomaticFileTransferEnabled { get; set; }
		/// <summary>
		///Used to process sync files 
		/// </summary>
		public ENCVolumeLoader UsbVolumeLoader { get; private set; }
		/// <summary>
		/// Flags if in process of retrying a Transmission
		/// </summary>
		public ReTransmitStatus TransmitStatus { get; set; }
		/// <summary>
		/// The amount of time in milliseconds that is elapsed when sending data 
		/// (dependent on amount of data, number of datagrams/packets) 
		/// </summary>
		public int TransmissionTimer { get; set; }
		/// <summary>
		/// The number of datagram/packets before wait of transmissionTimer
		/// </summary>
		public int TransmissionGroupCount { get; set; }

		/// <summary>
		/// Identify the extension
		/// </summary>
		public string Name { get; set; }

		public void OnSyncVoyagePlan()
		{
			//Send the plan to other devices
			if (this.AutomaticFileTransferEnabled)
			{
				var b = VoyagePlan.CurrentPlan.GetData();

				byte[] b2 = Compress(b);
				SendDataManual(b2, SyncType.VoyagePlan, "");
			}
		}
		public void ManualTransferVoyagePlan()
		{
			try
			{
				var b = VoyagePlan.CurrentPlan.GetData();

				byte[] b2 = Compress(b);
				SendDataManual(b2, SyncType.VoyagePlan, "");
				var routeTransferRTE = new RouteTransferRTE();
				routeTransferRTE.SendRoute(VoyagePlan.GetMainRoute());
			}
			catch (Exception ex) { var eh = new ExceptionHandler(ex); }
		}

		/// <summary>
		/// Called when file is synced by other modules
		/// </summary>
		/// <param name="filePath">file path to sync</param>
		public void OnSyncFile(string filePath)
		{
			//Send the file to other devices
			if (this.AutomaticFileTransferEnabled)
			{
				SendFile(filePath);
			}
		}

		public void OnCompileENC(string cellName)
		{
			//Send "Compile JENC" command to other devices
			if (this.AutomaticFileTransferEnabled)
			{
				SendCommand(string.Format("Compile ,{0}", cellName));
			}
		}

		#region Public Methods
		/// <summary>
		/// Initialise on start up of application
		/// </summary>
		public void StartUp()
		{
			this.BinaryMessageBuilder = new Drasavo.IO.NMEA.IEC61162.BinaryMessageBuilder();
			this.BinaryMessageBuilder.OnProcessCompleteMessage += ProcessCompleteMessage;
			this.BinaryMessageBuilder.OnSendACKMessage += SendACKMessage;
			encDB.SencCompiler.OnCompileENC += this.OnCompileENC;

			// Start connection and off you go
			DeleteLogs(); // Start with a clean log
			InitialiseConnection(); //Set the connection on start up of the connection
			NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;
			dataThread = new Thread(new ThreadStart(ThreadCycle));

			// Start/Resume transfer of data
			isRunning = true;
			dataThread.Start();

			// Run a thread to process any files imported from other devices 
			processFileThread = new Thread(new ThreadStart(ProcessFileThreadCycle));
			processFileThread.Start();

			// Subscribe to events
			VoyagePlan.OnSync += OnSyncVoyagePlan;

			HTTPFileDownLoader.OnSyncFile += this.OnSyncFile;
			ENCVolumeLoader.OnSyncFile += this.OnSyncFile;
			Cache.OnSyncFile += this.OnSyncFile;
		}

		/// <summary>
		/// Invoke the shutdown of system
		/// </summary>
		public void ShutDown()
		{
			#region Unsubscribe
			VoyagePlan.OnSync -= OnSyncVoyagePlan;

			HTTPFileDownLoader.OnSyncFile -= this.OnSyncFile;
			ENCVolumeLoader.OnSyncFile -= this.OnSyncFile;
			Cache.OnSyncFile -= this.OnSyncFile;

			encDB.SencCompiler.OnCompileENC -= this.OnCompileENC;
			NetworkChange.NetworkAvailabilityChanged -= NetworkChange_NetworkAvailabilityChanged;
			#endregion
			isRunning = false;
		}
		#endregion

		public event ProgressChangedEventHandler ProgressChanged;
		public event ProgressChangedEventHandler ReceivedData;

		/// <summary>
		/// Start with a clean file
		/// </summary>
		private void DeleteLogs()
		{
			try
			{
				FileInfo fi = new FileInfo(this.FilesSentName);
				if (fi.Exists)
				{
					fi.Delete();
				}
				fi = new FileInfo(this.FilesReceivedName);
				if (fi.Exists)
				{
					fi.Delete();
				}
			}
			catch (Exception ex)
			{
				var eh = new ExceptionHandler(ex);
			}
		}
		/// <summary>
		/// Send file to other devices, via queue for processing
		/// </summary>
		/// <param name="fileName">source file path</param>
		private void SendFile(string fileName)
		{
			try
			{
				if (File.Exists(fileName))
				{
					OutFileQueue.Enqueue(fileName);

					var fileInfo = new FileInfo(fileName);
					var msg = string.Format("Queuing {0} {1} to go  ", fileInfo.Name, OutFileQueue.Count);
					NotifyProgressChanged(this, new ProgressChangedEventArgs(0, msg));
				}
				else
				{
					logFileSent("File does not exist, not sending: " + fileName);
				}
			}
			catch (Exception ex)
			{
				var eh = new ExceptionHandler(ex);
			}
		}

		/// <summary>
		/// Send any data to other devices
		/// </summary>
		/// <param name="data">the data to send</param>
		/// <param name="syncType"> data type</param>
		/// <param name="fileName">origin source</param>
		private void SendData(byte[] data, SyncType syncType, string fileName)
		{
			try
			{
				lock (this)
				{
					var relativePath = fileName.Replace(this.rootFolder, "");
					BinaryImageMessage msgToSend = new BinaryImageMessage(data, HeaderToken.BIM, syncType.ToString(),
						(ushort)port, relativePath, Constants.SrcID, Constants.DestID);
					OutMsgQueue.Enqueue(msgToSend);
				}
			}
			catch (Exception ex)
			{
				var eh = new ExceptionHandler(ex);
			}
		}

		private void SendDataManual(byte[] data, SyncType syncType, string fileName)
		{
			BinaryImageMessage msgToSend;
			try
			{
				lock (this)
				{
					var relativePath = fileName.Replace(this.rootFolder, "");
					 msgToSend = new BinaryImageMessage(data, HeaderToken.BIM, syncType.ToString(),
						(ushort)port, relativePath, Constants.SrcID, Constants.DestID);
					sending = true;
					if (msgToSend.MessageHeader.HeaderToken == HeaderToken.BIM)
					{
						Task.Run(() =>
						{
							ReTransmittableProcess(msgToSend);
							sending = false;
						  
						});
					
					}
					else
					{
						sending = false;
					}
				}
			}
			catch (Exception ex)
			{
				var eh = new ExceptionHandler(ex);
			}
		}

		/// <summary>
		/// Send a command to other devices (Compile .jeix)
		/// </summary>
		/// <param name="cmd"></param>
		private void SendCommand(string cmd = "")
		{
			try
			{
				string nmeaMsg = string.Format("${0}CMD,{1}", InstrumentPanel.TheInstrumentPanel.RouterConfig.Src, cmd);
				var tagBlockHelper = new TagBlockHelper();
				string encodedNmeaMsg = tagBlockHelper.Encode(nmeaMsg);

				byte[] data = Encoding.UTF8.GetBytes(encodedNmeaMsg);
				SendUDPDataGram(data);
			}
			catch (Exception ex)
			{
				var eh = new ExceptionHandler(ex);
			}
		}

		public bool ImportVesselConfig()
		{
			bool importVessel = false;
			if (OnImportVesselConfigConfirmation != null)
			{
				importVessel = OnImportVesselConfigConfirmation();
			}
			return importVessel;
		}

		/// <summary>
		/// Method used by Binary Message Builder after receive 
		/// Re-transmittable BIM message from another device
		/// Also Clean up old un-finished messages
		/// </summary>
		/// <param name="blockID">ID of block message (check through list to find incomplete messages)</param>
		/// <param name="msgData">Binary data sent (could be file or other)</param>
		private void ProcessCompleteMessage(int blockID, byte[] msgData)
		{
			// Add to queue for processing
			try
			{
				if (!string.IsNullOrEmpty(this.BinaryMessageBuilder.DataType[blockID]))
				{
					if (this.BinaryMessageBuilder.DataType[blockID].Contains(SyncType.VoyagePlan.ToString()))
					{
						if (VoyagePlan.ImportVoyagePlan())
						{
							var ms = new MemoryStream(DeCompress(msgData));
							var importVoyagePlan = new VoyagePlan();
							importVoyagePlan.ReadFromStream(ms);
							importVoyagePlan.SaveToDBWithoutQuameroSync();
							var planID = importVoyagePlan.ID;
							Data.VoyagePlan.VoyagePlan.LoadVoyagePlan(planID, this.encDB);
							var plan2 = DBManager.Manager.PassagePlans.FirstOrDefault(p => p.ID == planID);
							if (Data.VoyagePlan.VoyagePlan.OnShowPlan != null)
								Data.VoyagePlan.VoyagePlan.OnShowPlan.Invoke(plan2, true, 0, null);

						}
					}
					else if (this.BinaryMessageBuilder.DataType[blockID].Contains(SyncType.XMLConfig.ToString()))
					{
						if (ImportVesselConfig())
						{
							this.SyncFile(blockID, msgData, SyncType.XMLConfig);
						}
					}
					else if (AutomaticFileTransferEnabled)
					{
						if (this.BinaryMessageBuilder.DataType[blockID].Contains(SyncType.CatalogFile.ToString()))
						{
							this.SyncFile(blockID, msgData, SyncType.CatalogFile);
						}
						else if (BinaryMessageBuilder.DataType[blockID].Contains(SyncType.ProductsFile.ToString()))
						{
							this.SyncFile(blockID, msgData, SyncType.ProductsFile);
						}
						else if (BinaryMessageBuilder.DataType[blockID].Contains(SyncType.SerialENC.ToString()))
						{
							this.SyncFile(blockID, msgData, SyncType.SerialENC);
						}
						else if (BinaryMessageBuilder.DataType[blockID].Contains(SyncType.Permits.ToString()))
						{
							this.SyncFile(blockID, msgData, SyncType.Permits);
						}
						else if (BinaryMessageBuilder.DataType[blockID].Contains(SyncType.Jeix.ToString()))
						{
							this.SyncFile(blockID, msgData, SyncType.Jeix);
						}
						else if (BinaryMessageBuilder.DataType[blockID].Contains(SyncType.Jenc.ToString()))
						{
							this.SyncFile(blockID, msgData, SyncType.Jenc);
						}
						else if (BinaryMessageBuilder.DataType[blockID].Contains(SyncType.General.ToString()))
						{
							this.SyncFile(blockID, msgData, SyncType.General);
						}
						else if (BinaryMessageBuilder.DataType[blockID].Contains(SyncType.XMLConfig.ToString()))
						{
							this.SyncFile(blockID, msgData, SyncType.XMLConfig);
						}
					}
				}
			}
			catch (Exception ex)
			{
				var eh = new ExceptionHandler(ex);
			}
		}

		private void SetProductType(string filePath)
		{
			if (filePath.ToUpper().Contains(ProductTypeEnum.ENCSENC.ToString()))
			{
				this.UsbVolumeLoader.ENCDBLoader.ProductType = ProductTypeEnum.ENCSENC;
			}
			else if (filePath.ToUpper().Contains(ProductTypeEnum.ENCJENC.ToString()))
			{
				this.UsbVolumeLoader.ENCDBLoader.ProductType = ProductTypeEnum.ENCJENC;
			}
		}

		/// <summary>
		/// Synchronise a file received from another module
		/// </summary>
		/// <param name="blockID">ID of file</param>
		/// <param name="msgData">file to sync data</param>
		/// <returns>file path to new file</returns>
		private string SyncFile(int blockID, byte[] msgData, SyncType syncType, bool log = false)
		{
			string relativePath = "";
			string fileName = "";
			try
			{
				if (BinaryMessageBuilder.StatusInfo.TryGetValue(blockID, out relativePath))
				{
					relativePath = relativePath.TrimStart("\\".ToCharArray());
					fileName = Path.Combine(this.rootFolder, relativePath);
					if (!IsInsideRootFolder(fileName))
					{
						logFileReceived("Sync File outside root folder, not writing: " + relativePath);
						return "";
					}
					var fileInfo = new FileInfo(fileName);

					var msg = string.Format("Receiving {0}..", fileInfo.Name);
					NotifyProgressChanged(this, new ProgressChangedEventArgs(0, msg));

					logFileReceived("Sync File: " + fileName + " " + msg);

					if (!fileInfo.Directory.Exists)
					{
						fileInfo.Directory.Create();
					}

					if (!BinaryMessageBuilder.LoopBackTesting)
					{
						File.WriteAllBytes(fileName, msgData);

						this.InFileQueue.Enqueue(new SyncFile(fileName, syncType));

						if (log)
						{
							var syncEvent = new SyncEvent();
							syncEvent.RelativePath = relativePath;
							syncEvent.SyncType = syncType;

							var loggingHistory = new OtherEventHistory();
							loggingHistory.ID = Guid.NewGuid().ToString();
							loggingHistory.ObjectType = typeof(SyncEvent).ToString();
							loggingHistory.XML = syncEvent.AsString();
							loggingHistory.Status = 0;
							loggingHistory.Time_Stamp = DateTime.UtcNow;

							db.AddToOtherEventHistory(loggingHistory);
						}
					}
				}

			}
			catch (Exception ex)
			{
				var eh = new ExceptionHandler(ex);
			}
			return fileName;
		}

		private bool IsInsideRootFolder(string path)
		{
			var basePath = Path.GetFullPath(string.IsNullOrEmpty(this.rootFolder) ? "." : this.rootFolder);
			if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
			{
				basePath += Path.DirectorySeparatorChar;
			}
			var fullPath = Path.GetFullPath(path);
			return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
		}

		#region Generic Thread functions
		/// <summary>
		/// Change of network availability (e.g. connection from usb dongle to start / stop multicasting)
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
		{
			if (e.IsAvailable)
			{
				//Establish new connection
				InitialiseConnection();
			}
			else
			{
				InstrumentPanel.TheInstrumentPanel.SystemAlerts.SetCaution(AlertType.ConnectionLost, this.Name, null);
			}
		}

		/// <summary>
		/// Get a UDP object ready to send and receive
		/// </summary>
		private void InitialiseConnection()
		{
			try
			{
				//Clean up before initialisation
				Close();

				ipAddIn = IPAddress.Parse(ipAddressIn);
				ipAddOut = IPAddress.Parse(ipAddressOut);
				udpc = new UdpClient { };
				udpc.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
				udpc.ExclusiveAddressUse = false;
				IPEndPoint localEp = new IPEndPoint(IPAddress.Any, port);              // IPAddress.Any is needed for multicast to work!
				udpc.Client.Bind(localEp);
				udpc.JoinMulticastGroup(ipAddIn);

				if (InstrumentPanel.TheInstrumentPanel != null)
				{
					InstrumentPanel.TheInstrumentPanel.SystemAlerts.ResetAlert(AlertType.ConnectionLost, this.Name);
				}
			}
			catch (Exception ex)
			{
				var eh = new ExceptionHandler(ex);
			}
		}

		/// <summary>
		/// Primary function of this module, sending and receiving data and processing messages
		/// </summary>
		private void ThreadCycle()
		{
			this.IntialiseOutFileQueue();
			isRunning = true;
			while (isRunning)
			{
				try
				{
					var stopWatch = new Stopwatch();
					stopWatch.Start();
					ReceiveData(); //Place in queue for processing
					var timeReceived = $"Receive Data = {stopWatch.ElapsedMilliseconds}ms";
					ProcessInMsgQueue();
					var timeProcessInMsgQueue = $"Process Data In = {stopWatch.ElapsedMilliseconds}ms";
					//Track messages that need to be acknowledged - resend where necessary / error report

					ProcessOutFileQueue(); // Turn the file into a sencding message
					ProcessOutMsgQueue();  // Send the message
					var time = $"Process Data Out = {stopWatch.ElapsedMilliseconds}ms";

					Thread.Sleep(this.TransmissionTimer);
					stopWatch.Stop();
				}
				catch (Exception ex)
				{
					var eh = new ExceptionHandler(ex);
				}
			}

			this.BinaryMessageBuilder.OnProcessCompleteMessage -= ProcessCompleteMessage;
			this.BinaryMessageBuilder.OnSendACKMessage -= SendACKMessage;
			Close();
		}

		/// <summary>
		/// Process CPU deserving processes separate from ThreadCycle (above)
		/// </summary>
		private void ProcessFileThreadCycle()
		{
			while (isRunning)
			{
				while (this.InFileQueue.Count > 0 && !PerformanceTuner.IsUserInteracting) //Only process if user is not interacting
				{
					if (PerformanceTuner.CanSync && InFileQueue.TryDequeue(out SyncFile syncFile))
					{
						switch (syncFile.SyncType)
						{
							case SyncType.ProductsFile:
								if (File.Exists(syncFile.FilePath))
								{
									SetProductType(syncFile.FilePath);
									this.UsbVolumeLoader.ENCDBLoader.ImportProducts(syncFile.FilePath);
								}
								break;
							case SyncType.CatalogFile:
								if (File.Exists(syncFile.FilePath))
								{
									SetProductType(syncFile.FilePath);
									this.UsbVolumeLoader.ENCDBLoader.ImportCatalog(syncFile.FilePath);
								}
								break;
							case SyncType.Permits:
								if (File.Exists(syncFile.FilePath))
								{
									SetProductType(syncFile.FilePath);
									this.UsbVolumeLoader.ImportPermits(syncFile.FilePath, true, true);
								}
								break;
							case SyncType.SerialENC:
								if (File.Exists(syncFile.FilePath))
								{
									this.encDB.Refresh();
								}
								break;
							case SyncType.Jeix:
								if (File.Exists(syncFile.FilePath))
								{
									//Compile and match and sync. Note that we do not delete the .s57 file.
									if (!CompileJENC(syncFile.FilePath))  
									{
										//Request the jeix files if coming from exchange set 
										var fileInfo = new FileInfo(syncFile.FilePath);
										var cellName = fileInfo.Name.ToLower().Replace(".jeix", "");
										var iS57ENC = encDB.MyENCs.Where(c => string.Equals(c.CellName, cellName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
										if (iS57ENC != null)
										{
											var fileReferences = encDB.GetFileReferences(iS57ENC);
											requestedFileDictionary.TryAdd(iS57ENC, new ConcurrentBag<string>());
											foreach (var fileRef in fileReferences)
											{
												var file = fileRef.FilePath;
												if (!File.Exists(file))
												{
													requestedFileDictionary[iS57ENC].Add(file);
													SendFileRequest(file);
												}
											}
										}
									}
								}
								break;
							case SyncType.General:
								if (File.Exists(syncFile.FilePath))
								{
									var filePath = syncFile.FilePath;
									var fileInfo = new FileInfo(filePath);
									var extension = fileInfo.Extension;
									var jeixName = fileInfo.FullName.ToLower().Replace(extension, ".jeix");
									var cellName = fileInfo.Name.ToLower().Replace(extension, "");
									logFileReceived("cell name is: " + cellName);
									var iS57ENC = encDB.MyENCs.Where(c => string.Equals(c.CellName, cellName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
									if (iS57ENC != null)
									{
										ConcurrentBag<string> bag = null;
										if (requestedFileDictionary.TryGetValue(iS57ENC, out bag))
										{
											if (bag.TryTake(out filePath))
											{
												if (bag.Count == 0)
												{
													//CompileJENC
													requestedFileDictionary.TryRemove(iS57ENC, out bag);
													CompileJENC(jeixName);
												}
											}
										}
									}
								}
								break;

							case SyncType.XMLConfig:
								if (ReceivedData != null)
								{
									ReceivedData(this, new ProgressChangedEventArgs(0, SyncType.XMLConfig.ToString()));
								}
								break;
						}
					}
					else
					{
						PerformanceTuner.Sleep("Quamero Sync");
					}
				}

				Thread.Sleep(1000);
			}

			requestedFileDictionary.Clear();
		}

		/// <summary>
		/// Receive data from other devices and place on queue, to be processed
		/// </summary>
		private void ReceiveData()
		{
			int nRetries = 0;
			IPEndPoint anyIP = null;
			this.BinaryMessageBuilder.MsgCout = 0; //Check how many messages processed (at once) for use in messageAcknowledgedLogging
			while (udpc.Available > 0)
			{
				nRetries++;
				byte[] data = udpc.Receive(ref anyIP);
				InMsgQueue.Enqueue(data);
				BinaryMessageBuilder.MsgCout += 1;
			}
		}

		/// <summary>
		/// Process the queue of binary messages (data) received from other devices
		/// </summary>
		private void ProcessInMsgQueue()
		{
			Task.Run(() =>
			{
				if (!Monitor.TryEnter(InMsgQueue))
				{
					return;
				}
				try
				{
				var stopWatch = new Stopwatch();
				stopWatch.Start();
				var nn = 0;
				while (InMsgQueue.Count > 0)   
				{
					nn++;
					if (InMsgQueue.TryDequeue(out byte[] msgDQ))
					{
						var msgDQStr = Encoding.UTF8.GetString(msgDQ);
						if (msgDQStr.StartsWith(HeaderToken.RaUdP.ToString()))
						{
							this.BinaryMessageBuilder.ProcessMessage(msgDQ, false);
						}
						if (msgDQStr.StartsWith(HeaderToken.RrUdP.ToString()))
						{
							//only the first BIM sub message is a parameter message containing addition meta data and filename.
							this.BinaryMessageBuilder.ProcessMessage(msgDQ, true); 
						}
						else if (msgDQStr.StartsWith(HeaderToken.UdPbC.ToString()))
						{
							this.ProcessFileRequest(msgDQ);
						}
						// An acknowledgement carries the RrUdP header it answers, so the builder above sees it too (and ignores its type 3)
						if (msgDQ.Length <= 38)
						{
							//It is an Acknowledgement del bin file - check validity and remove from MsgQueue 
							try
							{
								//Bad design, tightly couple, actually should not be doing processes here, should be delegated to 
								//BinaryMessageBuilder, but thats what we are doing
								using (MemoryStream ms = new MemoryStream(msgDQ))
								{
									using (BinaryReader binaryReader = new BinaryReader(ms))
									{
										var preamble = Encoding.ASCII.GetString(binaryReader.ReadBytes(6));
										var messageVersion = ByteUtilities.ByteToUInt16(binaryReader.ReadBytes(2));
										if (messageVersion > 1)
										{
											var blockID = ByteUtilities.ByteToUInt16(binaryReader.ReadBytes(2));
										}
										var senderID = Encoding.ASCII.GetString(binaryReader.ReadBytes(6));
										var destinationID = Encoding.ASCII.GetString(binaryReader.ReadBytes(6));
										var status = ByteUtilities.ByteToInt16(binaryReader.ReadBytes(2));
										var srcBlockID = ByteUtilities.ByteToInt32(binaryReader.ReadBytes(4));
										var senderSequenceNumber = ByteUtilities.ByteToInt32(binaryReader.ReadBytes(4));
										var senderMaxSequenceNumber = ByteUtilities.ByteToInt32(binaryReader.ReadBytes(4));
										if (BinaryMessageBuilder.LoopBackTesting || senderID != Constants.SrcID)
										{
											if (status == 3) //ACK
											{
												SequenceID.Enqueue(senderSequenceNumber);
											}
										}
									}
								}
							}
							catch (Exception ex)
							{
								var eh = new ExceptionHandler(ex);
							}
						}
					}
				}
				stopWatch.Stop();
				}
				finally
				{
					Monitor.Exit(InMsgQueue);
				}
			});
		}

		/// <summary>
		/// Check for export queue - turn into datagrams and stick in MsgQueue for retry processing
		/// </summary>
		private void ProcessOutFileQueue()
		{
			if (this.OutFileQueue.Count > 0 && this.OutMsgQueue.Count == 0)
			{
				if (OutFileQueue.TryDequeue(out string fileName))
				{
					var syncType = SyncType.General;
					if (fileName.ToUpper().Contains("CATALOG.031"))
					{
						syncType = SyncType.CatalogFile;
					}
					else if (fileName.ToUpper().Contains("PRODUCTS.TXT"))
					{
						syncType = SyncType.ProductsFile;
					}
					else if (fileName.ToUpper().Contains("SERIAL.ENC"))
					{
						syncType = SyncType.SerialENC;
					}
					else if (fileName.ToUpper().Contains("PERMIT.TXT"))
					{
						syncType = SyncType.Permits;
					}
					else if (fileName.ToUpper().EndsWith("JEIX"))
					{
						syncType = SyncType.Jeix;
					}
					else if (fileName.ToUpper().EndsWith("JENC"))
					{
						syncType = SyncType.Jenc;
					}
					else if (fileName.ToUpper().EndsWith("SENC"))
					{
						syncType = SyncType.Jenc;
					}
					else if (fileName.ToUpper().EndsWith("XML"))
					{
						syncType = SyncType.XMLConfig;
					}
					else
					{
						syncType = SyncType.General;
					}

					if (File.Exists(fileName))
					{
						var fileBytes = File.ReadAllBytes(fileName);
						var relativePath = fileName.Replace(this.rootFolder, "");
						BinaryImageMessage msgToSend = new BinaryImageMessage(fileBytes, HeaderToken.BIM, syncType.ToString(),
						(ushort)port, relativePath, Constants.SrcID, Constants.DestID, 32768);
						OutMsgQueue.Enqueue(msgToSend);
						var fileInfo = new FileInfo(fileName);
						var msg = string.Format("Sending {0}, Outqueue count: {1} to go  ", fileInfo.Name, OutFileQueue.Count);
						NotifyProgressChanged(this, new ProgressChangedEventArgs(0, msg));
						logFileSent("Process out file queue: " + fileName);
					}
					else
					{
						logFileSent("Error: ProcessOutQueue - File does not exist: " + fileName);
					}
				}
			}
		}

		/// <summary>
		/// Save the files still waiting to be sent
		/// </summary>
		private void SaveOutFileQueue()
		{
			try
			{
				string source;
				var fileQueueFile = Path.Combine(this.encDB.FolderLookup.DatabaseFolder, "FilesToSend.txt");
				var lines = new List<string>();
				while (OutFileQueue.Count() > 0)
				{
					if (OutFileQueue.TryDequeue(out source))
					{
						lines.Add(source);
					}
				}
				if (lines.Count > 0)
				{
					File.WriteAllLines(fileQueueFile, lines.ToArray());
				}
			}
			catch (Exception ex)
			{
				var eh = new ExceptionHandler(ex);
			}
		}

		private void logFileSent(string fileName)
		{
			lock (this)
			{
				try
				{
					using (StreamWriter writer = File.AppendText(FilesSentName))
					{
						writer.WriteLineAsync(DateTime.UtcNow.ToString("dd-MMM-yyyy HH:mm:ss") + "  " + fileName);
					}
				}
				catch (Exception ex)
				{
					var eh = new ExceptionHandler(ex);
				}
			}
		}

		private async void logFileReceived(string fileName)
		{
			try
			{
				using (StreamWriter writer = File.AppendText(this.FilesReceivedName))
				{
					await writer.WriteLineAsync(DateTime.UtcNow.ToString("dd-MMM-yyyy HH:mm:ss") + "  " + fileName);
				}
			}
			catch (Exception ex)
			{
				var eh = new ExceptionHandler(ex);
			}
		}

		string FilesSentName => Path.Combine(encDB.FolderLookup.DatabaseFolder, "FilesSent.log");
		string FilesReceivedName => Path.Combine(encDB.FolderLookup.DatabaseFolder, "FilesReceived.log");

		private void IntialiseOutFileQueue()
		{
			try
			{
				var fileQueueFile = Path.Combine(this.encDB.FolderLookup.DatabaseFolder, "FilesToSend.txt");

				if (File.Exists(fileQueueFile))
				{
					var lines = File.ReadAllLines(fileQueueFile);
					foreach (var line in lines)
					{
						OutFileQueue.Enqueue(line);
					}
				}
			}
			catch (Exception ex)
			{
				var eh = new ExceptionHandler(ex);
			}
		}

		/// <summary>
		/// Send BIM by peeking into msgQueue, checking if send okay, then dequeuing
		/// </summary>
		private void ProcessOutMsgQueue()
		{
			try
			{
				if (this.OutMsgQueue.Count > 0)
				{
					if (!sending)
					{
						if (OutMsgQueue.TryPeek(out BinaryImageMessage msgToSend))
						{
							sending = true;

							if (msgToSend.MessageHeader.HeaderToken == HeaderToken.BIM)
							{
								Task.Run(() =>
								{
									if (ReTransmittableProcess(msgToSend))
									{
										OutMsgQueue.TryDequeue(out msgToSend);
									}
									sending = false;
								});
							}
							else //acknowledgements and other utiltiies
							{
								SimpleTransmit(msgToSend);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				var eh = new ExceptionHandler(ex);
			}
		}

		/// <summary>
		/// Simple transmit without considering data
		/// blasting data (BIM) for fast transmission (without acknowledgement check)
		/// </summary>
		/// <param name="msgToSend">the BIM to send</param>
		private void SimpleTransmit(BinaryImageMessage msgToSend)
		{
			int cnt = 0;
			foreach (var dataGram in msgToSend.DataGrams)
			{
				SendUDPDataGram(dataGram.DataGramPart);
				cnt++;
				if (cnt % this.TransmissionGroupCount == 0)
				{
					Thread.Sleep(this.TransmissionTimer);
				}
			}
		}

		/// <summary>
		/// Check to see if any messages processed for new datagrams & ack to send that may need to be re-sent
		/// </summary>
		/// <param name="msgToSend">file binary image message to send over udp</param>
		/// <returns>completed / failed</returns>
		private bool ReTransmittableProcess(BinaryImageMessage msgToSend)
		{
			var lastProcessedSeqID = 0;  //output of data queue of another ship
			int lastRxDataGram = -1; //what other boat is saying it has received as last
			int nRetriesForAcknowledge = 0; //number of times it has been told to resend the same thing 	
			bool success = false;
			ClearInputMessages();
			TransmitStatus = ReTransmitStatus.Intialising;
			if (msgToSend != null && msgToSend.DataGrams.Count > 1)
			{
				Stopwatch sw = new Stopwatch();
				sw.Start();
				var maxSequenceNum = (int)msgToSend.MaxSequenceNumber;  //maximum grams/packages to transmit
				bool retryTest = true;
				var dataGram = msgToSend.DataGrams.FirstOrDefault();
				int nRetriesForMessageHelper = 0;//numbr of iterations we have done so far waiting for a message *** max 3 ***
				TransmitStatus = ReTransmitStatus.SendingData;
				while (TransmitStatus != ReTransmitStatus.Complete)
				{
					nRetriesForAcknowledge++;
					if (lastProcessedSeqID < maxSequenceNum)
					{
						SendUDPDataGram(dataGram.DataGramPart);
						lastProcessedSeqID = dataGram.SequenceId;
						retryTest = true;
					}
					else if (retryTest)
					{
						SendUDPDataGram(dataGram.DataGramPart);
						lastProcessedSeqID = dataGram.SequenceId;
						retryTest = false;
						TransmitStatus = ReTransmitStatus.WaitForAck;
						Thread.Sleep(this.TransmissionTimer * 2);
					}
					else
					{
						Thread.Sleep(this.TransmissionTimer * 2);
					}

					Thread.Sleep(this.TransmissionTimer);

					int rxProcSeqID = CheckForIncomingMessageSequenceNumber();

					if (rxProcSeqID > -1 && rxProcSeqID <= maxSequenceNum)
					{
						if (rxProcSeqID > lastRxDataGram)
						{
							lastRxDataGram = rxProcSeqID;
							nRetriesForMessageHelper = 0;
						}
						else
						{
							lastProcessedSeqID = lastRxDataGram;
							nRetriesForMessageHelper++;
						}
					}

					if (lastRxDataGram == maxSequenceNum)
					{
						lastProcessedSeqID = lastRxDataGram;
						TransmitStatus = ReTransmitStatus.Complete;
						logFileSent("Success sending: " + msgToSend.StatusMessage);
						success = true;
					}

					if (TransmitStatus != ReTransmitStatus.Complete)
					{
						if (lastProcessedSeqID != maxSequenceNum)
						{
							lastProcessedSeqID++;
							dataGram = msgToSend.DataGrams.Find(delegate (DataGram d) 
							{ 
								return d.SequenceId == lastProcessedSeqID; 
							});
						}
						else if (nRetriesForMessageHelper <= 3)
						{
							nRetriesForMessageHelper++;//if network not fast return and retry. Incoming Receiver should be the authority to fail
						}
						else
						{
							TransmitStatus = ReTransmitStatus.Complete;
							string message = string.Format("Failed {0}", msgToSend.StatusMessage);
							logFileSent(message);
						}
					}
				}
				sw.Stop();
			}
			else if (msgToSend != null && msgToSend.DataGrams.Count == 1)//Don't sweat for simple messages 
			{
				SimpleTransmit(msgToSend);
				success = true;
			}
			return success;
		}

		/// <summary>
		/// Clear out any left over incoming messages before the process writes
		/// </summary>
		private void ClearInputMessages()
		{
			IPEndPoint anyIP = null;
			if (!BinaryMessageBuilder.LoopBackTesting)
			{
				while (udpc.Available > 0)
				{
					byte[] data = udpc.Receive(ref anyIP);
				}
			}
		}

		/// <summary>
		/// Check if sequence number was received as acknowledged and remove from queue (checking if within tolerance)
		/// </summary>
		private int CheckForIncomingMessageSequenceNumber()
		{
			int sequenceHistory = -1;
			if (SequenceID.TryDequeue(out int seqID))
			{
				sequenceHistory = seqID;
			}
			return sequenceHistory;
		}

		#region UDP Generic Methods
		/// <summary>
		/// Sends nav data (datagram chunks) to multicast address 
		/// </summary>
		/// <param name="data">actual datagram binary part</param>
		private void SendUDPDataGram(byte[] data)
		{
			try
			{
				IPEndPoint ep = new IPEndPoint(ipAddOut, port);

				if (udpc != null)
				{
					udpc.Send(data, data.Length, ep);
				}
			}
			catch (Exception ex)
			{
				var eh = new ExceptionHandler(ex);
			}
		}

		/// <summary>
		/// Sends the ack to multicast address (from BIM message builder)
		/// </summary>
		/// <param name="data">ack message buffer</param>
		private void SendACKMessage(byte[] data)
		{
			SendUDPDataGram(data);
		}
		#endregion
		#endregion

		/// <summary>
		/// zips bytes into compressed files
		/// </summary>
		/// <param name="inBytes">original bytes</param>
		/// <returns>compressed bytes</returns>
		private byte[] Compress(byte[] inBytes)
		{
			byte[] outBytes = null;
			using (MemoryStream outStream = new MemoryStream())
			{
				using (GZipStream gZipStream = new GZipStream(outStream, CompressionMode.Compress))
				{
					using (MemoryStream inStream = new MemoryStream(inBytes))
					{
						inStream.CopyTo(gZipStream);
						inStream.Flush();
					}
					gZipStream.Flush();
				}
				outStream.Flush();
				outBytes = outStream.ToArray();
			}
			return outBytes;
		}

		/// <summary>
		/// uncompress gzip byte arrays
		/// </summary>
		/// <param name="inBytes">Compressed Byte array</param>
		/// <returns>Uncompressed Byte array</returns>
		private byte[] DeCompress(byte[] inBytes)
		{
			byte[] outBytes = null;
			using (MemoryStream outStream = new MemoryStream())
			{
				using (MemoryStream inStream = new MemoryStream(inBytes))
				{
					using (GZipStream gZipStream = new GZipStream(inStream, CompressionMode.Decompress))
					{
						gZipStream.CopyTo(outStream);
						gZipStream.Flush();
					}
					inStream.Flush();
				}
				outStream.Flush();
				outBytes = outStream.ToArray();
			}
			return outBytes;
		}

		/// <summary>
		/// Invoke general connection closure
		/// </summary>
		private void Close()
		{
			try
			{
				if (udpc != null)
				{
					udpc.DropMulticastGroup(ipAddIn);
					udpc.Close();
					udpc.Dispose();
					udpc = null;
				}

				if (!isRunning)
				{
					SaveOutFileQueue();
				}
			}
			catch (Exception ex)
			{
				var eh = new ExceptionHandler(ex);
			}
		}

		public void NotifyProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			try
			{
				if (ProgressChanged != null)
				{
					ProgressChanged(sender, e);
				}
			}
			catch
			{
			}
		}

		private void SendFileRequest(string filePath)
		{
			try
			{
				string nmeaMsg = string.Format("${0}RQF,{1}", Constants.SrcID, filePath);
				var tagBlockHelper = new TagBlockHelper();
				string encodedNmeaMsg = tagBlockHelper.Encode(nmeaMsg);

				byte[] data = Encoding.UTF8.GetBytes(encodedNmeaMsg);
				SendUDPDataGram(data);
				logFileReceived("Sending: " + nmeaMsg);
			}
			catch (Exception ex)
			{
				var eh = new ExceptionHandler(ex);
			}
		}

		private void ProcessFileRequest(byte[] data)
		{
			var msg = Encoding.UTF8.GetString(data);
			var tagBlockHelper = new TagBlockHelper();
			var isValid = tagBlockHelper.TryDecode(msg, Constants.SrcID);
			if (isValid)
			{
				var parts = msg.Split(',');
				if (parts.Count() >= 2 && IsInsideRootFolder(parts[1]))
				{
					string filePath = parts[1];
					this.SendFile(filePath);
					logFileSent("Process file request (send): " + msg + " File path:" + filePath);
				}
			}
		}
	}
}
