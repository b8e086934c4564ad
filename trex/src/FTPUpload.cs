using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using ftp;
using ftpclient;

/// <summary>
/// Export Funktionilitäten
/// </summary>
namespace TReX
{
	/// <summary>
	/// Kümmert sich um das Hochladen auf einen FTP-Server
	/// </summary>
	public class FTPUpload : Export, IFtpEvent
	{		
		public FTPUpload(FrmExport frmExport, ArrayList channelFileNames, string markerFileName, Dictionary<string, List<string>> archives, 
							string ip, string port, string username, string password, string directorytemplate, 
							string makeDirectoryCommand, string changeDirectoryCommand, bool archive) 
			: base(frmExport, channelFileNames, markerFileName, archives, ip, port, username, password, directorytemplate, 
					makeDirectoryCommand, changeDirectoryCommand, archive)
		{
		}
		
		/// <summary>
		/// Main-Thread zum exportieren
		/// </summary>
		/// <param name="param"></param>
		override public void ThreadExport(object param)
		{
			// FTPClient Instanz
			ftpclient.FtpClient ftpClient = null;

			// Filelist für den Upload
			ArrayList zipFileNames = new ArrayList();
			
			// Archive benutzen ?!
			if(m_archive)
			{
				string filelistNames = "";

				// notwendige ZIPs erstellen
				foreach(KeyValuePair<string, List<string>> entry in m_archives)
				{
					m_frmExport.AddProgress("Creating ZIP archive: " + entry.Key);

					filelistNames = "a -tzip";

					// Zip-Filename
					filelistNames += " \"" + entry.Key + "\"";

					// Liste an Files
					foreach(string fileName in entry.Value)
					{
						filelistNames += " \"" + fileName + "\"";
					}//foreach

					// Zip Programm starten
					ProcessStartInfo startInfo = new ProcessStartInfo();
					startInfo.FileName = "7za.exe";
					startInfo.Arguments = filelistNames;
					startInfo.CreateNoWindow = true;
				 	startInfo.UseShellExecute = false;
					try
					{
						using(Process process = Process.Start(startInfo))
						{
							process.WaitForExit();
							if(process.ExitCode != 0)
								throw new Exception("7za exit code " + process.ExitCode);
						}
						m_frmExport.AddProgress("Successfully created ZIP archive " + entry.Key);
						// Only archives that 7za made without an error are uploaded; a failed
						// archive is reported and then left out.
						zipFileNames.Add(entry.Key);
					}
					catch
					{
						m_frmExport.AddProgress("Failed to create ZIP archive " + entry.Key);
					}
				}//foreach
			}//if(archive)

			// FTP-Upload der aufgenommenen Dateien anhand der Exportliste
			try
			{
				/*********************************************
				 * open ftp connection
				 */

				// create ftp instance
				ftpClient = new ftpclient.FtpClient();
				// subscribe to ui notifications we are interested in
				ftpClient.CatchEvent(this);
				// open ftpconnection to server "ip" on port "port"
				FTP_ERR err = ftpClient.Open(m_ip, Int32.Parse(m_port));
				// An already-open connection counts as success, so the login still runs on it.
				if (err != FTP_ERR.FTP_OK && FTP_ERR.FTP_ERR_ALREADY_OPEN != err) 
				{
					// On a connect failure the end event below still fires.
					m_frmExport.Error = "Can't connect to FTP erver '"+m_ip+":"+m_port+"'.";
				}
				else
				{
					// A failed login skips the upload, but the connection is still closed below.
					if (ftpClient.Login(m_username, m_password) != FTP_ERR.FTP_OK)
					{
						m_frmExport.Error = "Can't login onto FTP server '"+m_ip+":"+m_port+"'.";
					}
					else
					{
						if(m_archive)
						{
							// Upload anhand der Filelist
							UploadFilesToFtpServer(ftpClient, m_directorytemplate, zipFileNames);
						}
						else
						{
							// Upload anhand der Filelist
							UploadFilesToFtpServer(ftpClient, m_directorytemplate, m_channelFileNames);
							// Each call to UploadFilesToFtpServer walks back to the root and
							// re-creates the directory path, so the marker file ends up in the
							// same folder as the channel files.
							UploadFileToFtpServer(ftpClient, m_directorytemplate, m_markerFileName);
						}
					}
					ftpClient.Close();
				}

				// Thread-Flag zurücksetzen
				lock(this)
				{
					// Cleared under the same lock as Cancel; after this point a cancel no longer
					// prompts.
					m_threadExport = null;
				}

				// EXPORT-Ende Event ausgeben
				m_frmExport.NextFile(null, null);
			}
			catch(ThreadAbortException)
			{
				// Cancelled by the user: no error and no end event.
			}
			catch(Exception e)
			{
				// A failure, e.g. a port that is not a number, ends the export as a failed login does.
				m_frmExport.Error = "FTP upload to '"+m_ip+":"+m_port+"' failed: " + e.Message;
				lock(this)
				{
					m_threadExport = null;
				}
				m_frmExport.NextFile(null, null);
			}
			finally
			{
				// The connection is closed on every way out, also after an exception.
				if(ftpClient != null)
					ftpClient.Close();
			}
		}//ThreadExport()

		/// <summary>
		/// Legt die Files auf dem FTP-Server ab
		/// </summary>
		/// <param name="directorytemplate"></param>
		/// <param name="filenames"></param>
		private void UploadFilesToFtpServer(FtpClient ftpClient, string directoryTemplate, ArrayList filenames)
		{
			if(directoryTemplate.Trim().Length > 0)
			{
				// Both slash forms are accepted, so "a\b/c" gives three levels; empty parts from
				// doubled or leading separators are skipped in the loop below.
				string[] directories = directoryTemplate.Split(new char[2]{'\\', '/'});
				
				if(directories.Length > 0)
				{
					// zum Root - Verzeichnis zurück ... 
					ftpClient.Command(m_changeDirectoryCommand +" /", null);

					// nach den einzelnen Unterverzeichnissen unterhalb des Ftp-Roots ...
					foreach(string dir in directories)
					{
						// das leere arbeiten wir nicht ab ...
						if(dir != null && dir.Trim().Length > 0)
						{
							// zum Server-Verzeichnis wechseln und neues Verzeichnis erstellen
							ftpClient.Command(m_makeDirectoryCommand +" "+ dir, null);
							// zum neuen Verzeichnis wechseln
							ftpClient.Command(m_changeDirectoryCommand + " " + dir, null);
						}
					}
				}
			}
			
			// Hochladen des aktuellen Files
			foreach(string _filename in filenames)
			{
				if(File.Exists(_filename))
				{
					FileInfo fi = new FileInfo(_filename);
					// Uploaded under its bare file name into the current server directory, the one
					// reached by the change-directory commands above.
					ftpClient.Put(fi.Name, fi.FullName);
				}
			}

			// und wieder in das Server-Root-Verzeichnis wechseln
			ftpClient.Command(m_changeDirectoryCommand + " /", null);
		}//UploadFilesToFtpServer()

		/// <summary>
		/// Lädt eine einzelne Datei auf dem FTPSever ab
		/// </summary>
		/// <param name="ftpClient"></param>
		/// <param name="directorytemplate"></param>
		/// <param name="filename"></param>
		private void UploadFileToFtpServer(FtpClient ftpClient, string directorytemplate, string filename)
		{
			ArrayList list = new ArrayList();
			list.Add(filename);
			UploadFilesToFtpServer(ftpClient, directorytemplate, list);
		}//UploadFileToFtpServer


		/// <summary>
		/// FtpEvent Implementation
		/// </summary>
		/// <param name="ftp"></param>
		/// <param name="connection"></param>
		/// <param name="type"></param>
		/// <param name="info"></param>
		void IFtpEvent.FtpEvent(Ftp ftp, ftp.FtpConnection  connection, FTP_EVENT_TYPE type, string info, bool b_concat)
		{
			// Each FTP event is echoed to the export window with a one-character tag: > for sent,
			// < for received, M for message, # for info. Debug events are dropped.
			switch(type)
			{
				case FTP_EVENT_TYPE.FTP_EVENT_SEND: 
					m_frmExport.AddProgress("> "+info);
					break;
				case FTP_EVENT_TYPE.FTP_EVENT_RECEIVE: 
					m_frmExport.AddProgress("< "+info);
					break;
				case FTP_EVENT_TYPE.FTP_EVENT_MESSAGE: 
					m_frmExport.AddProgress("M "+info);
					break;
				case FTP_EVENT_TYPE.FTP_EVENT_INFO: 
					m_frmExport.AddProgress("# "+info);
					break;
				case FTP_EVENT_TYPE.FTP_EVENT_DEBUG: 
					break;
			}
		}//

		/// <summary>
		/// FtpEvent Implementation
		/// </summary>
		/// <param name="ftp"></param>
		/// <param name="connection"></param>
		void IFtpEvent.FtpCtrlStateChange(Ftp ftp, ftp.FtpConnection connection)
		{
			// A null connection gives no state to report, so the event is ignored.
			if(null == connection)
				return;
			switch(connection.StateCtrl)
			{
				case FTP_STATE_CTRL.FTP_STATE_CONNECTED:  
					m_frmExport.AddProgress("Connected");
					break;
				case FTP_STATE_CTRL.FTP_STATE_LOGIN:  
					m_frmExport.AddProgress("Logged in");
					break;
				case FTP_STATE_CTRL.FTP_STATE_DISCONNECTED: 
					m_frmExport.AddProgress("Disconnected");
					break;
			}
		}//

		/// <summary>
		/// FtpEvent Implementation
		/// </summary>
		/// <param name="ftp"></param>
		/// <param name="connection"></param>
		void IFtpEvent.FtpDataStateChange(Ftp ftp, ftp.FtpConnection connection)
		{
		}//

		/// <summary>
		/// FtpEvent Implementation
		/// </summary>
		/// <param name="ftp"></param>
		/// <param name="connection"></param>
		public bool FtpReceivedDataHook(Ftp ftp, ftp.FtpConnection connection, byte[] data, int size)
		{
			// Returning false hands received data back to the FTP library for its normal handling;
			// this class does not process the data itself.
			return false;
		}

	}//class
}//namespace
