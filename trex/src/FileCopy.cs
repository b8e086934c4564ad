using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
/// <summary>
/// Export functionalities
/// </summary>
namespace TReX
{
	/// <summary>
	/// Kopieren von Dateien (Export)
	/// </summary>
	public class FileCopy : Export
	{		
		public FileCopy(FrmExport frmExport, ArrayList channelFileNames, string markerFileName, Dictionary<string, List<string>> archives, 
						string smbPath, string directorytemplate, string username, string password, bool archive)
						: base(frmExport, channelFileNames, markerFileName, archives, smbPath, directorytemplate, username, password, archive)
		{
		}

		/// <summary>
		/// Thread
		/// </summary>
		/// <param name="param"></param>
		override public void ThreadExport(object param)
		{
			// Rebuilt from scratch for each archive, so every 7za call gets only its own archive
			// name and file list.
			string filelistNames = "";
			ArrayList zipFileNames = new ArrayList();
			
			// notwendige ZIPs erstellen
			if(m_archive)
			{
				foreach(KeyValuePair<string, List<string>> entry in m_archives)
				{
					m_frmExport.AddProgress("Creating ZIP archive: " + entry.Key);

					// Command line for 7za: "a" adds files to an archive, and -tzip forces the ZIP
					// format whatever the target extension is.
					filelistNames = "a -tzip";

					// Zip-Filename
					filelistNames += " \"" + entry.Key + "\"";

					// Liste an Files
					foreach(string fileName in entry.Value)
					{
						// Every path is quoted so names with spaces reach 7za as one argument
						// each.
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
						// A failure to start the process or an error exit of 7za lands in the
						// catch, so only archives made without an error count as created.
						using(Process process = Process.Start(startInfo))
						{
							process.WaitForExit();
							if(process.ExitCode != 0)
								throw new Exception("7za exit code " + process.ExitCode);
						}
						m_frmExport.AddProgress("Successfully created ZIP archive " + entry.Key);
						// Only archives that got this far are copied later; if none did, the
						// export copies nothing and still reports its end.
						zipFileNames.Add(entry.Key);
					}
					catch
					{
						m_frmExport.AddProgress("Failed to create ZIP archive " + entry.Key);
					}
				}//foreach
			}//if(archive)

			// Export
			try
			{
				// SMB-Share verbinden ...
				if(m_smbPath.Trim().Length > 0)
					PinvokeWindowsNetworking.connectToRemote(m_smbPath, m_username, m_password);
				
				// In archive mode only the ZIPs are copied. The marker file goes along only if the
				// caller put it into one of the archives.
				if(m_archive)
					CopyFilesToSMBShare(m_directorytemplate, zipFileNames);
				else
				{
					// Markerdatei mituploaden ...
					CopyFilesToSMBShare(m_directorytemplate, m_channelFileNames);
					CopyFileToSMBShare(m_directorytemplate, m_markerFileName);
				}

				// Thread-Flag zurücksetzen
				lock(this)
				{
					// Cleared under the same lock as Cancel, so a cancel arriving after this point
					// finds null and returns true without a prompt.
					m_threadExport = null;
				}

				// EXPORT-Ende Event ausgeben
				m_frmExport.NextFile(null, null);
			}
			catch(System.Threading.ThreadAbortException)
			{
				// Cancelled by the user: no error and no end event.
			}
			catch(Exception e)
			{
				// A failed copy, e.g. access denied, is shown and ends the export.
				m_frmExport.Error = "Copy to '" + m_smbPath + "' failed: " + e.Message;
				lock(this)
				{
					m_threadExport = null;
				}
				m_frmExport.NextFile(null, null);
			}
			finally
			{
				// The share connection is dropped on every way out.
				if(m_smbPath.Trim().Length > 0)
					PinvokeWindowsNetworking.disconnectRemote(m_smbPath);
			}
		}//ThreadExport()


		/// <summary>
		/// Kopiert die Files zu einem SMB-Share
		/// </summary>
		/// <param name="directorytemplate"></param>
		/// <param name="filenames"></param>
		private void CopyFilesToSMBShare(string directorytemplate, ArrayList filenames)
		{
			foreach(string _filename in filenames)
			{
				// Missing source files are skipped silently, with no progress message.
				if(File.Exists(_filename))
				{
					FileInfo finfo = new FileInfo(_filename);
					// Target is share\template\name; an empty template gives a double backslash,
					// for example "\\srv\exp" + "\\" + "" + "\\" + "a.dat" gives
					// "\\srv\exp\\a.dat".
					string newFileName = m_smbPath + "\\" + directorytemplate + "\\" + finfo.Name;
					
					// Reported before the copy starts, so the window shows the file that is in
					// progress, not one that has finished.
					m_frmExport.NextFile(finfo.FullName, newFileName);
					
					// gibt es ein Subdirectory, dann legen wir es gleich an
					if(!Directory.Exists(m_smbPath + "\\" + directorytemplate))
						Directory.CreateDirectory(m_smbPath + "\\" + directorytemplate);

					// Overwrites any file of the same name that is already on the share.
					File.Copy(finfo.FullName, newFileName, true);
				}
			}
		}//CopyFilesToSMBShare()


		/// <summary>
		/// Kopiert die Markerdatei zu einem SMB-Share
		/// </summary>
		private void CopyFileToSMBShare(string directorytemplate, string filename)
		{
			// Wraps the single name in a list so it goes through the same existence check and copy
			// path as the channel files.
			ArrayList list = new ArrayList();
			list.Add(filename);
			CopyFilesToSMBShare(directorytemplate, list);
		}//CopyFileToSMBShare
		
	}//class
}//namespace
