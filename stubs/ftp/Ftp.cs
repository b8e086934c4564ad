// Stand-in for the maker's ftp library: the FTP control connection, its events, states and error codes.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace ftp
{
	public enum FTP_ERR
	{
		FTP_OK = 0,
		FTP_ERR_ALREADY_OPEN,
		FTP_ERR_CONNECT,
		FTP_ERR_NOT_CONNECTED,
		FTP_ERR_LOGIN,
		FTP_ERR_COMMAND,
		FTP_ERR_TRANSFER
	}

	public enum FTP_EVENT_TYPE
	{
		FTP_EVENT_SEND,
		FTP_EVENT_RECEIVE,
		FTP_EVENT_MESSAGE,
		FTP_EVENT_INFO,
		FTP_EVENT_DEBUG
	}

	public enum FTP_STATE_CTRL
	{
		FTP_STATE_DISCONNECTED,
		FTP_STATE_CONNECTED,
		FTP_STATE_LOGIN
	}

	/// <summary>The state of a connection to the server.</summary>
	public class FtpConnection
	{
		public FTP_STATE_CTRL StateCtrl { get; internal set; }
	}

	/// <summary>What the owner of an FTP client is told.</summary>
	public interface IFtpEvent
	{
		/// <summary>One protocol line: a command sent, a reply line received, or an info.</summary>
		void FtpEvent(Ftp ftp, FtpConnection connection, FTP_EVENT_TYPE type, string info, bool b_concat);
		void FtpCtrlStateChange(Ftp ftp, FtpConnection connection);
		void FtpDataStateChange(Ftp ftp, FtpConnection connection);
	}

	/// <summary>The control connection: sends command lines and reads the server's replies.</summary>
	public class Ftp
	{
		protected IFtpEvent m_iFtpEvent;
		protected FtpConnection m_connection = new FtpConnection();
		protected TcpClient m_control;
		private StreamReader m_reader;
		/// <summary>The last reply line, the one that carries the reply code.</summary>
		protected string m_reply;

		public void CatchEvent(IFtpEvent iFtpEvent)
		{
			m_iFtpEvent = iFtpEvent;
		}

		public bool IsConnected()
		{
			return m_control != null && m_control.Connected;
		}

		protected void Connect(string host, int port)
		{
			m_control = new TcpClient(host, port);
			m_reader = new StreamReader(m_control.GetStream(), new UTF8Encoding(false));
			SetState(FTP_STATE_CTRL.FTP_STATE_CONNECTED);
		}

		protected void Disconnect()
		{
			m_control.Close();
			m_control = null;
			SetState(FTP_STATE_CTRL.FTP_STATE_DISCONNECTED);
		}

		/// <summary>Sends a command line and gives the reply code.</summary>
		protected int Send(string command)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(command + "\r\n");
			m_control.GetStream().Write(bytes, 0, bytes.Length);
			Event(FTP_EVENT_TYPE.FTP_EVENT_SEND, command);
			return ReadReply();
		}

		/// <summary>Reads one reply, multi-line replies included, and gives its code (0 if the server hung up).</summary>
		protected int ReadReply()
		{
			string line;
			do
			{
				line = m_reader.ReadLine();
				if (line == null)
					return 0;
				Event(FTP_EVENT_TYPE.FTP_EVENT_RECEIVE, line);
			}
			while (line.Length < 4 || line[3] != ' ' || !Char.IsDigit(line[0]));
			m_reply = line;
			return Int32.Parse(line.Substring(0, 3));
		}

		protected void Event(FTP_EVENT_TYPE type, string info)
		{
			if (m_iFtpEvent != null)
				m_iFtpEvent.FtpEvent(this, m_connection, type, info, false);
		}

		protected void SetState(FTP_STATE_CTRL state)
		{
			m_connection.StateCtrl = state;
			if (m_iFtpEvent != null)
				m_iFtpEvent.FtpCtrlStateChange(this, m_connection);
		}
	}
}
