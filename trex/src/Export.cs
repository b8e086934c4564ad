using System;
using System.Collections;
using System.Threading;
using System.Windows.Forms;
using ftp;
using ftpclient;
using System.Collections.Generic;

namespace TReX
{
	/// <summary>
	/// Kümmert sich um das Exportieren der aufgenommenen Dateien zu einem externen Ziel
	/// </summary>
	public class Export
	{
		/// <summary>
		/// Instanz vom Export Window mit dem die Funktionen aus dem
		/// Export Dialog aufgerufen werden können
		/// </summary>
		protected FrmExport m_frmExport;
		/// <summary>
		/// Liste von Filenames der aufgenommenen Dateien
		/// </summary>
		protected ArrayList m_channelFileNames;
		/// <summary>
		/// Name der Markerdatei
		/// </summary>
		protected string m_markerFileName;
		/// <summary>
		/// Liste der ZIP Archive, Key - Name des ZIP Archivs (volle Pfadangabe), Values - Liste aus Filnames
		/// </summary>
		protected Dictionary<string, List<string>> m_archives;
		/// <summary>
		/// Elemente für den SMB
		/// </summary>
		protected string m_smbPath;
		// ===================================
		/// <summary>
		/// Elemente für den FTP Upload
		/// </summary>
		protected string m_ip;
		protected string m_port;
		protected string m_username;
		protected string m_password;
		/// <summary>
		/// Elemente für den FTP Upload
		/// </summary>
		protected string m_makeDirectoryCommand;
		protected string m_changeDirectoryCommand;
		/// <summary>
		///  Optionen zum Exportieren
		/// </summary>
		protected string m_directorytemplate;
		protected bool m_archive;
		/// <summary>
		/// Thread zum exportieren der Dateien
		/// </summary>
		protected Thread m_threadExport;

		/// <summary>
		/// FILE EXPORT
		/// </summary>
		public Export(FrmExport frmExport, ArrayList channelFileNames, string markerFileName, Dictionary<string, List<string>> archives,
						string smbPath, string directorytemplate, string username, string password, bool archive)
		{
			m_frmExport = frmExport;
			m_channelFileNames = channelFileNames;
			m_markerFileName = markerFileName;
			m_archives = archives;
			m_smbPath = smbPath;
			m_directorytemplate = directorytemplate;
			m_username = username;
			m_password = password;
			m_archive = archive;
			// The FTP constructor does not set this field; it relies on the default null of a
			// reference field instead.
			m_threadExport = null;
		}

		/// <summary>
		/// FTP UPLOAD
		/// </summary>
		public Export(FrmExport frmExport, ArrayList channelFileNames, string markerFileName, Dictionary<string, List<string>> archives,
						string ip, string port, string username, string password, string directorytemplate, 
						string makeDirectoryCommand, string changeDirectoryCommand, bool archive)
		{
			m_frmExport = frmExport;
			m_channelFileNames = channelFileNames;
			m_markerFileName = markerFileName;
			m_archives = archives;
			m_ip = ip; 
			m_port = port;
			m_username = username;
			m_password = password;
			m_directorytemplate = directorytemplate;
			m_makeDirectoryCommand = makeDirectoryCommand;
			m_changeDirectoryCommand = changeDirectoryCommand;
			m_archive = archive;
		}

		/// <summary>
		/// Thread zum exportieren der Dateien, muss überschrieben werden !!
		/// </summary>
		/// <param name="param"></param>
		virtual public void ThreadExport(object param)
		{
		}


		/// <summary>
		/// Hauptthread zum exportieren starten
		/// </summary>
		public void Start()
		{
			// Any failure to create or start the export thread is swallowed, so the caller gets no
			// sign that nothing is running; m_threadExport may then stay null, and Cancel will
			// report true without asking.
			try
			{
				//create the thread object, passing in the via a ParameterizedThreadStart
				m_threadExport = new Thread(new ParameterizedThreadStart(ThreadExport));
				// The thread is started with a null parameter; ThreadExport overrides in the
				// subclasses ignore it.
				m_threadExport.Start();
			}
			catch(Exception)
			{
			}
		}//Start()


		/// <summary>
		/// Export Prozess canceln (muss aus einem anderen Thread als dem Export-Thread gestartet werden)
		/// </summary>
		public bool Cancel()
		{
			// Locks on this instance, the same lock the export thread takes when it clears
			// m_threadExport at the end, so the thread cannot be cleared while the user is being
			// asked.
			lock(this)
			{
				// Null means no export was started, it already finished, or it was already
				// aborted; in all of these cases there is nothing to stop and the method returns
				// true.
				if(m_threadExport != null)
				{
					// Sicherheitsabfrage ausgeben ...
					if(DialogResult.Yes == MessageBox.Show("This will abort the export process ! Cancel ongoing export ?", 
						"Cancel ongoing export ?", 
						MessageBoxButtons.YesNo, MessageBoxIcon.Warning))
					{
						// Thread abschießen ...
						m_threadExport.Abort();
						// Clearing the field makes a second Cancel call return true at once
						// without showing the confirmation again.
						m_threadExport = null;
						
						// True tells the caller the export is no longer running; false means the
						// user chose to keep it going.
						return true;
					}
					else
						return false;
				}
			}			
			return true;
		}//Cancel()
	}//Export
}//TReX
