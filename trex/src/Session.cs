using System;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Xml.XPath;

using XML = FlexXML.FlexXML;

using tuclib.src;

namespace TReX
{
	public class SessionTimestamp
	{

		string m_date;
		string m_time;
	
		public string Date
		{
			get
			{
				return(m_date);
			}
			set
			{
				m_date = value;
			}
		}
	
		public string Time
		{
			get
			{
				return(m_time);
			}
			set
			{
				m_time = value;
			}
		}
	
		
		public SessionTimestamp()
		{
			m_date = null;
			m_time = null;
		}
	
	}



	/// <summary>
	/// Session class models a session file with its recordings, tracks, media files and markers
	/// </summary>
	public class Session : SessionItem
	{

		public const string XPATH_SESSION       = "session";
		public const string XPATH_NAME          = "name";
		public const string XPATH_USERFIELDLIST = "userfieldlist";
		public const string XPATH_USERFIELD     = "userfield";
		public const string XPATH_RECORDINGLIST = "recordinglist";
		public const string XPATH_RECORDING     = "recording";
		public const string XPATH_TRACK         = "track";
		public const string XPATH_TRACKLIST     = "tracklist";
		public const string XPATH_MEDIALIST     = "medialist";
		public const string XPATH_MEDIA         = "media";
		public const string XPATH_MARKERLIST    = "markerlist";
		public const string XPATH_SESSION_FILE  = "sessionfile";
	
		// recording params
		
		String        m_sessionFile;
		SessionItemList m_recordingList;
	
		bool m_b_changed;
	
		public event EventHandler OnChanged;

		/// <summary>
		/// Path to XML file that holds this recordings information
		/// </summary>
		public String SessionFile
		{
			get
			{	return(m_sessionFile);}
			set
			{
				m_sessionFile = value;
				m_b_changed = true;
			}
		}

		/// <summary>
		/// Path to the markers file that belongs to the session file
		/// </summary>
		public String SessionFileMarkers
		{
			get
			{
				if(SessionFile == null)
					return(null);
				return(m_sessionFile + ".markers");
			}
		}
	
		public SessionItemList RecordingList
		{
			get
			{
				return(m_recordingList);
			}
		}

		/// <summary>
		/// OnChanged fires only when the flag is set to true; clearing it raises no event.
		/// </summary>
		public override bool Changed
		{
			set
			{
				m_b_changed = value;
				if (m_b_changed && OnChanged != null)
				{
					OnChanged(this, null);
				}
			}
			get
			{
				return(m_b_changed);
			}
		}

		/// <summary>
		/// parameterless constructor is an empty recording
		/// </summary>
		public Session(ITimeLine iTimeLine)
			:base(iTimeLine)
		{
			// default is empty recording
		
			m_sessionFile   = null;
			m_recordingList = new SessionItemList(m_iTimeLine, this);

			m_b_changed     = true;

			OnChanged = null;


		}

		/// <summary>
		/// session constructor for recording
		/// </summary>
		public Session(ITimeLine iTimeLine, string [] channelList)
			:base(iTimeLine)
		{
			// default is empty recording
		
			m_sessionFile   = null;
			m_recordingList = new SessionItemList(m_iTimeLine, this);

			m_b_changed     = true;

			Recording rec = (Recording)m_recordingList.Add(new Recording (iTimeLine));
			// All tracks go into a single recording, and no media is attached to them.
			foreach(string channel in channelList)
			{
				rec.TrackList.Add(new Track(iTimeLine, channel));
			}
		
		}

		/// <summary>
		/// recording constructor for playback
		/// </summary>
		public Session(ITimeLine iTimeLine, string sessionFile, string [] channelList, string [] channelFileList)
			:base(iTimeLine)
		{
			// session file data
			m_sessionFile  = sessionFile;
			m_recordingList = new SessionItemList(m_iTimeLine, this);

			m_b_changed     = true;

			Recording rec = (Recording)m_recordingList.Add(new Recording (iTimeLine));
			rec.ChannelFileList = channelFileList;
		
			// channels and media files
			for(int i=0;i<channelList.Length;i++)
			{
				Track t = (Track)rec.TrackList.Add(new Track(iTimeLine, channelList[i]));
				t.MediaList.Add(new Media(iTimeLine, channelFileList[i]));
			}

		}
	

		/// <summary>
		/// Constructor creates a session from a session node
		/// </summary>
		/// <param name="iterSession">Iterator positioned on the session node</param>
		/// <param name="b_readMarkers">Whether recording markers are read</param>
		public Session(ITimeLine iTimeLine, XPathNodeIterator iterSession, Boolean b_readMarkers)
			:base(iTimeLine)
		{
			m_sessionFile = null;
			this.Read(null, iterSession, b_readMarkers);

			// Read marks the session as changed, so the flag is cleared after loading to show the
			// loaded state as unmodified.
			m_b_changed = false;

			this.OnChanged = null;
		}

		public Session(ITimeLine iTimeLine, string mediaFile)
			:base(iTimeLine)
		{
			m_sessionFile   = null;
			m_recordingList = new SessionItemList(m_iTimeLine, this);

			m_b_changed     = true;

			Recording rec = (Recording)m_recordingList.Add(new Recording (iTimeLine));
			Track t = (Track)(rec.TrackList.Add(new Track(iTimeLine, "Track 1")));
			t.MediaList.Add(new Media(iTimeLine, mediaFile));

		}

		/// <summary>
		/// Constructor creates a session from a session xml file
		/// </summary>
		/// <param name="sessionFile">Path of session xml file</param>
		/// <param name="b_readMarkers">Whether recording markers are read</param>
		public Session(ITimeLine iTimeLine, string sessionFile, bool b_readMarkers)
			:base(iTimeLine)
		{
			m_sessionFile = null;
			// A missing file or session node reads nothing, so the session keeps an empty list.
			m_recordingList = new SessionItemList(m_iTimeLine, this);
			this.Read(sessionFile, b_readMarkers);

			m_b_changed = false;

			this.OnChanged = null;
		}


		/// <summary>
		/// baseDir is prefixed to the session file, archive and media names, so it must end with a
		/// separator or be null. A null baseDir keeps the names as written in the file.
		/// </summary>
		public bool Read(string baseDir, XPathNodeIterator iterSession, Boolean b_readMarkers)
		{
			try
			{
				m_b_changed = true;

				// With baseDir null and no sessionfile attribute, string concatenation gives an
				// empty string here, not null.
				m_sessionFile = baseDir + XML.GetAttributeString(iterSession, Session.XPATH_SESSION_FILE,  null);

				// The recording list is replaced, so reading discards any recordings already in
				// memory.
				m_recordingList = new SessionItemList(m_iTimeLine, this);

				// BEGIN RECORDING LIST
				XPathNodeIterator iterator = iterSession.Current.Select(XPATH_RECORDINGLIST);
				if ( iterator.MoveNext() ) 
				{


					XPathNodeIterator iterRec = iterator.Current.Select(XPATH_RECORDING);
					while(iterRec.MoveNext())
					{
						Recording rec = (Recording)m_recordingList.Add(new Recording(m_iTimeLine));

						// recording user fields
						XPathNodeIterator iterUserFields = iterRec.Current.Select(XPATH_USERFIELDLIST);
						if(iterUserFields.MoveNext()) 
						{
							XPathNodeIterator iterUserField = iterUserFields.Current.Select(XPATH_USERFIELD);
							while (iterUserField.MoveNext()) 
							{
								rec.FieldList.Add(XML.GetAttributeString(iterUserField, Session.XPATH_NAME, null), XML.GetAttributeString(iterUserField, "value", null));
							}
						}
						

						// recording timing values
						rec.Start.Date  = XML.GetString(iterRec, "startdate", null);
						rec.Stop.Date   = XML.GetString(iterRec, "stopdate", null);
						rec.Start.Time  = XML.GetString(iterRec, "starttime", null);
						rec.Stop.Time   = XML.GetString(iterRec, "stoptime", null);
						rec.Duration    = TimeLine.DeFormatSpanString(XML.GetString(iterRec, "recordingtime",  null));

						string archiveFile = XML.GetString(iterRec, "archivefile",  null);
						// When no archive is named, it falls back to the session file name with a
						// zip extension, for example "a.xml" becomes "a.zip".
						if (archiveFile == null || archiveFile == "")
						{
							archiveFile = XML.GetAttributeString(iterSession, Session.XPATH_SESSION_FILE,  null);
							archiveFile = System.IO.Path.GetFileNameWithoutExtension(archiveFile);
							archiveFile += ".zip";
							archiveFile = System.IO.Path.ChangeExtension(archiveFile, "zip");
							rec.ArchiveFile = baseDir + archiveFile;
						}
						else
						{
							rec.ArchiveFile = baseDir + archiveFile;
						}

						// channels and media files
						XPathNodeIterator iterTracks = iterRec.Current.Select(XPATH_TRACKLIST);
						if(iterTracks.MoveNext())
						{
							XPathNodeIterator iterTrack = iterTracks.Current.Select(XPATH_TRACK);
							while(iterTrack.MoveNext())
							{

								Track t = (Track)rec.TrackList.Add(new Track(m_iTimeLine, XML.GetAttributeString(iterTrack, Session.XPATH_NAME,  null)));

								XPathNodeIterator iterMedias = iterTrack.Current.Select(XPATH_MEDIALIST);
								if(iterMedias.MoveNext())
								{
									XPathNodeIterator iterMedia = iterMedias.Current.Select(XPATH_MEDIA);
									while(iterMedia.MoveNext())
									{
										t.MediaList.Add(new Media(m_iTimeLine, baseDir + XML.GetString(iterMedia, ".",  null)));
									}
								}	

							}

						}

						// Only recording-level markers are read here. Track and media markers
						// written by Save are not read back.
						if (b_readMarkers == true)
						{
							// recording markers!
							XPathNodeIterator iterRecordingMarkers =  iterRec.Current.Select(Session.XPATH_MARKERLIST);
							if(iterRecordingMarkers.MoveNext())
							{
								rec.MarkerList.Read(iterRecordingMarkers);
							}
						}


					}
				}

				}

			catch(Exception e)
			{
				throw e;
			}
			return(true);
		}

		/// <summary>
		/// read session from a session xml file
		/// </summary>
		/// <param name="sessionFile">Path of session xml file</param>
		/// <param name="b_readMarkers">Whether recording markers are read</param>
		/// <returns>false if the session file does not exist</returns>
		public bool Read(string sessionFile, bool b_readMarkers)
		{
			try
			{
				m_b_changed = true;

				XPathNodeIterator iterSessionList = null;
				// A missing file returns false and leaves the session as it was, apart from the
				// changed flag.
				if (File.Exists(sessionFile))
				{
					XmlReaderSettings settings = new XmlReaderSettings();
					// DTD processing and external resolution are turned off, so the session file
					// cannot pull in outside entities.
					settings.DtdProcessing = DtdProcessing.Prohibit;
					settings.XmlResolver = null;
					XPathDocument doc;
					using (XmlReader reader = XmlReader.Create(sessionFile, settings))
					{
						doc = new XPathDocument(reader);
					}
					XPathNavigator nav = doc.CreateNavigator();
					iterSessionList = nav.Select("sessionlist");
					if (iterSessionList.MoveNext())
					{
						XPathNodeIterator iterSession = iterSessionList.Current.Select("session");
						if (iterSession.MoveNext())
						{
							FileInfo fi = new FileInfo(sessionFile);
							// The directory of the session file becomes the base for all relative
							// names stored inside it.
							this.Read(fi.Directory + "\\", iterSession, b_readMarkers);
						}
					}
					// Returns true even when no sessionlist or session node is present, in which
					// case nothing is loaded.
					return(true);
				}
				return(false);
			}
			catch(Exception e)
			{
				throw e;
			}
		}

		/// <summary>
		/// save session to previously setup xml file
		/// </summary>
		/// <returns>false if no session file is set</returns>
		public bool Save()
		{
			XmlTextWriter tw = null;
			try
			{
				if (m_sessionFile == null) { return false; }
				// ensure directory exists
				FileInfo fi = new FileInfo(m_sessionFile);
				string sessionDir = fi.DirectoryName;
				if(!Directory.Exists(sessionDir)) 
				{
					// create path to session file since it dosn't exist
					Directory.CreateDirectory(sessionDir);
				}
	
				// create and setup xml text writer
				tw = new XmlTextWriter(m_sessionFile,System.Text.Encoding.Unicode);
				tw.Formatting = Formatting.Indented;
				tw.WriteStartDocument();
				// The stylesheet instruction is written raw right after the declaration, so that
				// viewing the file in a browser applies trex_session.xsl.
				tw.WriteRaw("\n<?xml-stylesheet type=\"text/xsl\" href=\"trex_session.xsl\"?>");

				tw.WriteStartElement("sessionlist");
					tw.WriteStartElement(Session.XPATH_SESSION);
						// overall recording attributes
						tw.WriteAttributeString(Session.XPATH_SESSION_FILE, System.IO.Path.GetFileName(this.m_sessionFile));
				
						// write out all recordings
						tw.WriteStartElement(Session.XPATH_RECORDINGLIST);
							foreach(Recording rec in this.RecordingList)
							{
									tw.WriteStartElement(Session.XPATH_RECORDING);

									// write out overall attributes
									String s;
									if (rec.Start.Time != null)
									{
										s = bool.TrueString;
									}
									else 
									{
										s = bool.FalseString;
									}
									tw.WriteAttributeString("recorded", s);
									// write out shared timing values

									tw.WriteElementString("startdate", rec.Start.Date != null ? rec.Start.Date : "unknown");
									tw.WriteElementString("stopdate", rec.Stop.Date != null ? rec.Stop.Date : "unknown");
									tw.WriteElementString("starttime", rec.Start.Time != null ? rec.Start.Time : "unknown");
									tw.WriteElementString("stoptime", rec.Stop.Time != null ? rec.Stop.Time : "unknown");
									// If the date and time parsing fails, the stored Duration is
									// written instead. The computed value is the stop time minus
									// the start time minus the paused seconds.
									try
									{
										TimeSpan ts = rec.StopDateTime - rec.StartDateTime;
										ts = ts - TimeSpan.FromSeconds(rec.PauseSubtractSeconds);
										tw.WriteElementString("recordingtime", TimeLine.FormatSpanString(ts));
									}
									catch 
									{
										tw.WriteElementString("recordingtime", TimeLine.FormatSpanString(rec.Duration));
									}
									tw.WriteElementString("archivefile", System.IO.Path.GetFileName(rec.ArchiveFile));

									// write out recording user fields
									tw.WriteStartElement(Session.XPATH_USERFIELDLIST);
											foreach (SessionField userField in rec.FieldList)
											{
												tw.WriteStartElement(Session.XPATH_USERFIELD);
													tw.WriteAttributeString(Session.XPATH_NAME, userField.Name);
													tw.WriteAttributeString("value", userField.Value);
												tw.WriteEndElement();
											}
									tw.WriteEndElement();

									// write out recorder channels and media files
										tw.WriteStartElement(Session.XPATH_TRACKLIST);
											foreach(Track track in rec.TrackList)
											{
													// Tracks without a name are left out of the file.
													if (track.Name != null)
													{
														tw.WriteStartElement(Session.XPATH_TRACK);
															tw.WriteAttributeString(Session.XPATH_NAME, track.Name);
															tw.WriteStartElement(Session.XPATH_MEDIALIST);
																	foreach(Media media in track.MediaList)
																	{
																			tw.WriteStartElement(Session.XPATH_MEDIA);
																				// Every media entry is written with a zero offset.
																				tw.WriteAttributeString("timeoffset", "0:0:0");
																				tw.WriteString(System.IO.Path.GetFileName(media.FileName));
																				// write out media markers
																				if (media.MarkerList != null && media.MarkerList.Count > 0)
																				{
																					tw.WriteStartElement(Session.XPATH_MARKERLIST);
																					media.MarkerList.Save(tw);
																					tw.WriteEndElement();
																				}
																			tw.WriteEndElement();
																	}
															tw.WriteEndElement();
			
															// write out track markers
															if (track.MarkerList != null && track.MarkerList.Count > 0)
															{
																tw.WriteStartElement(Session.XPATH_MARKERLIST);
																track.MarkerList.Save(tw);
																tw.WriteEndElement();
															}

														tw.WriteEndElement();
												}
											}
										tw.WriteEndElement();
				
									// write out session markers
										if (rec.MarkerList != null && rec.MarkerList.Count > 0)
										{
											tw.WriteStartElement(Session.XPATH_MARKERLIST);
											rec.MarkerList.Save(tw);
											tw.WriteEndElement();
										}
	
									tw.WriteEndElement();
						}
						tw.WriteEndElement();
					tw.WriteEndElement();
				tw.WriteEndElement();
				tw.Close();
				// The changed flag is cleared only after the writer has closed without an
				// exception.
				m_b_changed = false;

			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				// After an exception the writer is still open; closing releases the file.
				if (tw != null) tw.Close();
			}
			return(true);
		}




		/// <summary>
		/// Writes one .smi file per existing media file, next to the session file. Each file lists
		/// the recording's markers, keyed by offset in milliseconds. Media files with the same base
		/// name overwrite each other's output.
		/// </summary>
		public bool SaveSAMI()
		{
			XmlTextWriter tw = null;
			try
			{
				// SAMI files are written next to the session file
				FileInfo fi = new FileInfo(m_sessionFile);
				string sessionDir = fi.DirectoryName;
				
				foreach(Recording rec in this.RecordingList)
				{
					foreach(Track track in rec.TrackList)
					{
						if (track.Name != null)
						{
							foreach(Media media in track.MediaList)
							{
								// save SAMI way
								if(File.Exists(media.FileName))
								{
									string xmlSAMIFile = sessionDir
										+ "\\"
										+ System.IO.Path.GetFileNameWithoutExtension(media.FileName)
										+ ".smi";
									tw = new XmlTextWriter(xmlSAMIFile,System.Text.Encoding.ASCII);
									tw.Formatting = Formatting.Indented;
									tw.WriteStartElement("SAMI");
										tw.WriteStartElement("head");
											tw.WriteElementString("title","TReX SAMI");
										tw.WriteEndElement();
										tw.WriteStartElement("body");
											foreach (Marker marker in rec.MarkerList)
											{
												tw.WriteStartElement("sync");
													tw.WriteAttributeString("start", marker.TimeOffset.TotalMilliseconds.ToString());
													tw.WriteStartElement("p");
														tw.WriteString(marker.Name);
													tw.WriteEndElement();
												tw.WriteEndElement();
											}
										tw.WriteEndElement();
									tw.WriteEndElement();
									tw.Close();
								}
							}
						}
					}
				}

			}
			catch(Exception e)
			{
				throw e;
			}
			finally
			{
				// After an exception the last writer is still open; closing releases the file.
				if (tw != null) tw.Close();
			}
			return(true);
		}

		/// <summary>
		/// flatten out recording into a string 
		/// </summary>
		/// <returns>string which contains all of the recording information including the contents of every user field and channel field</returns>
		public string Serialize(Boolean b_Markers, Boolean b_relativePaths)
		{
			string result = null;
			int count     = 0;

			// flatten out recording into a string 
			try
			{

				if (m_sessionFile != null) 
				{
					result += "Session file\r\n\r\n  " + m_sessionFile + "\r\n\r\n";
				}
				count = 0;
				foreach (Recording rec in m_recordingList)
				{
					count ++;
					result += "Recording " + count + "\r\n\r\n";

					result += rec.Serialize(b_Markers, b_relativePaths);
				}
			}
			catch(Exception e)
			{
				throw e;
			}
			return(result);
		}


		/// <summary>
		/// Populate tree view with session 
		/// </summary>
		public void PopulateTreeView(TreeView treeView, Boolean b_fields, Boolean b_channels, Boolean b_markers)
		{
			// if we are not on the right thread then forward our parameters
			if(treeView.InvokeRequired)
			{
				EventHandler handler = delegate(object o, EventArgs a)
				{
					this.PopulateTreeView(treeView, b_fields, b_channels, b_markers);
				};

				treeView.BeginInvoke(handler);
				return;
			}


			TreeNode treeParent;
			TreeNode treeSessionInfoParent;
			TreeNode treeUserFieldParent;
			TreeNode treeMarkerParent;
			TreeNode tn;
			string   mediaFiles;
			treeView.Nodes.Clear();

			// verify that session file exists
			if(this.m_sessionFile == null || this.m_sessionFile == "") 
			{
				return;
			}

			// add session file name to begin the tree view
			treeView.Nodes.Add("Session file = " + this.SessionFile);

			// build tree
			int count = 1;
			foreach(Recording rec in this.RecordingList)
			{
				treeParent = treeView.Nodes.Add("Recording " + count);
				treeParent.Nodes.Add("Start    = " + rec.Start.Time);
				treeParent.Nodes.Add("Stop     = " + rec.Stop.Time);
				treeParent.Nodes.Add("Duration = " + rec.DurationString);
				// add user field entries
				if(b_fields && rec.FieldList != null && rec.FieldList.Count > 0)
				{
					treeUserFieldParent = treeParent.Nodes.Add("User fields");
					foreach (SessionField field in rec.FieldList)
					{
						treeUserFieldParent.Nodes.Add(field.Name + " = " + field.Value);
					}
				}

				// add channels
				if(b_channels)
				{
					treeSessionInfoParent = treeParent.Nodes.Add("Channels");

					foreach (Track track in rec.TrackList)
					{
						mediaFiles = " ";
						foreach (Media media in track.MediaList)
						{
							mediaFiles = mediaFiles + "[" + media.FileName + "]";
						}
						treeSessionInfoParent.Nodes.Add(track.Name + mediaFiles);
					}
				}


				// add session or recording markers
				if(b_markers)
				{
					treeMarkerParent = treeParent.Nodes.Add("Markers");
					foreach(Marker marker in rec.MarkerList)
					{
						tn = treeMarkerParent.Nodes.Add(marker.Name);
						tn.Nodes.Add("Type   = " + marker.Type);
						tn.Nodes.Add("ID     = " + marker.ID);
						tn.Nodes.Add("Date   = " + TimeLine.FormatDateString(marker.DateTime));
						tn.Nodes.Add("Time   = " + TimeLine.FormatTimeString(marker.DateTime));
						tn.Nodes.Add("Offset = " + TimeLine.FormatSpanString(marker.TimeOffset));
					}
				}

				count++;
			}

			// expand all node so that everything can be seen
			treeView.ExpandAll();
			if(treeView.Nodes.Count > 0)
			{
				treeView.Nodes[0].EnsureVisible();
			}
		}


		/// <summary>
		/// True if any track in any recording has at least one media entry, whether or not the
		/// files exist.
		/// </summary>
		public bool HasRecordingMedia()
		{
			bool result;

			try
			{
				foreach (Recording rec in m_recordingList)
				{
					// count number of media file entries
					foreach (Track track in rec.TrackList)
					{
						if(track.MediaList.Count > 0)
						{
							return(true);
						}
					}
				}

				result = false;
			}
			catch(Exception e)
			{
				throw(e);
			}

			return(result);
		}	

		/// <summary>
		/// False if any media entry has no file name or points to a missing file. An empty session
		/// gives true.
		/// </summary>
		public bool RecordingMediaExist()
		{
			try
			{
				foreach (Recording rec in m_recordingList)
				{
					foreach (Track track in rec.TrackList)
					{
						foreach (Media media in track.MediaList)
						{
							if(media.FileName == null)
							{
								return(false);
							}

							if(!File.Exists(media.FileName))
							{
								return(false);
							}
						}
					}
				}
			}
			catch(Exception e)
			{
				throw(e);
			}

			return(true);
		}

	}
}
