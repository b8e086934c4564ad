// Stand-in for the maker's ftpclient library: an FTP client that uploads files in passive binary mode.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using ftp;

namespace ftpclient
{
	public class FtpClient : Ftp
	{
		/// <summary>Client words accepted in Command besides the FTP verbs themselves.</summary>
		private static readonly Dictionary<string, string> VERBS = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			{ "mkdir", "MKD" },
			{ "cd", "CWD" }
		};

		public FTP_ERR Open(string host, int port)
		{
			if (IsConnected())
				return FTP_ERR.FTP_ERR_ALREADY_OPEN;
			try
			{
				Connect(host, port);
				if (ReadReply() / 100 == 2)
					return FTP_ERR.FTP_OK;
			}
			catch (Exception exc)
			{
				Event(FTP_EVENT_TYPE.FTP_EVENT_INFO, exc.Message);
			}
			Close();
			return FTP_ERR.FTP_ERR_CONNECT;
		}

		/// <summary>Logs in and switches to binary transfers (TYPE I).</summary>
		public FTP_ERR Login(string user, string password)
		{
			if (!IsConnected())
				return FTP_ERR.FTP_ERR_NOT_CONNECTED;
			int code = Send("USER " + user);
			if (code / 100 == 3)
				code = Send("PASS " + password);
			if (code / 100 != 2 || Send("TYPE I") / 100 != 2)
				return FTP_ERR.FTP_ERR_LOGIN;
			SetState(FTP_STATE_CTRL.FTP_STATE_LOGIN);
			return FTP_ERR.FTP_OK;
		}

		/// <summary>Sends a command line ("mkdir" and "cd" stand for MKD and CWD); the reply line goes to reply if given.</summary>
		public FTP_ERR Command(string line, List<string> reply)
		{
			if (!IsConnected())
				return FTP_ERR.FTP_ERR_NOT_CONNECTED;
			string[] parts = line.Trim().Split(new char[] { ' ' }, 2);
			string verb;
			if (VERBS.TryGetValue(parts[0], out verb))
				line = verb + (parts.Length > 1 ? " " + parts[1] : "");
			int code = Send(line);
			if (reply != null)
				reply.Add(m_reply);
			return code / 100 == 2 ? FTP_ERR.FTP_OK : FTP_ERR.FTP_ERR_COMMAND;
		}

		/// <summary>Uploads a local file under remoteName into the current server directory.</summary>
		public FTP_ERR Put(string remoteName, string localPath)
		{
			if (!IsConnected())
				return FTP_ERR.FTP_ERR_NOT_CONNECTED;
			// 227 Entering Passive Mode (h1,h2,h3,h4,p1,p2)
			Match m = Regex.Match(Send("PASV") == 227 ? m_reply : "", @"(\d+),(\d+),(\d+),(\d+),(\d+),(\d+)");
			if (!m.Success)
				return FTP_ERR.FTP_ERR_TRANSFER;
			string host = m.Groups[1].Value + "." + m.Groups[2].Value + "." + m.Groups[3].Value + "." + m.Groups[4].Value;
			int port = Int32.Parse(m.Groups[5].Value) * 256 + Int32.Parse(m.Groups[6].Value);
			using (TcpClient data = new TcpClient(host, port))
			{
				m_iFtpEvent?.FtpDataStateChange(this, m_connection);
				if (Send("STOR " + remoteName) / 100 != 1)
					return FTP_ERR.FTP_ERR_TRANSFER;
				using (FileStream file = File.OpenRead(localPath))
					file.CopyTo(data.GetStream());
			}
			m_iFtpEvent?.FtpDataStateChange(this, m_connection);
			if (ReadReply() / 100 != 2)
				return FTP_ERR.FTP_ERR_TRANSFER;
			Event(FTP_EVENT_TYPE.FTP_EVENT_INFO, "Uploaded " + localPath + " as " + remoteName);
			return FTP_ERR.FTP_OK;
		}

		/// <summary>Says QUIT and drops the connection.</summary>
		public void Close()
		{
			if (m_control == null)
				return;
			try
			{
				if (IsConnected())
					Send("QUIT");
			}
			finally
			{
				Disconnect();
			}
		}
	}
}
