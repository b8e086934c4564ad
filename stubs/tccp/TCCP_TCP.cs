// Stand-in for the maker's tccp remote-control library: the TCP server transport.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace tccp
{
	/// <summary>
	/// Serves the line protocol of TCCP over TCP: one thread per client, lines in UTF-8. A new
	/// client gets the CONNECT greeting line and then whatever events the application sends
	/// on TCCP_STATE_CONNECT.
	/// </summary>
	public class TCCP_TCP : TCCP
	{
		private ITCCP_TCP m_iTCCP_TCP;
		private TcpListener m_listener;
		private readonly List<StreamWriter> m_clients = new List<StreamWriter>();

		public TCCP_TCP(ITCCP iTCCP, ITCCP_TCP iTCCP_TCP, TCCPIdentification identification)
			: base(iTCCP, identification)
		{
			m_iTCCP_TCP = iTCCP_TCP;
		}

		/// <summary>Listens on the port on every address; false if the port cannot be opened.</summary>
		public bool OpenServer(int port)
		{
			try
			{
				m_listener = new TcpListener(IPAddress.Any, port);
				m_listener.Start();
				Thread thread = new Thread(Accept);
				thread.IsBackground = true;
				thread.Start();
				return true;
			}
			catch (Exception exc)
			{
				m_iTCCP.OnError(this, exc);
				return false;
			}
		}

		/// <summary>Stops listening and drops every client.</summary>
		public void Close()
		{
			if (m_listener != null)
				m_listener.Stop();
			lock (m_clients)
			{
				foreach (StreamWriter writer in m_clients)
					writer.Close();
				m_clients.Clear();
			}
		}

		public override bool SendEVT(string name, int id, TCCPParamList paramList)
		{
			string line = FormatEVT(name, id, paramList);
			StreamWriter[] clients;
			lock (m_clients)
				clients = m_clients.ToArray();
			foreach (StreamWriter writer in clients)
			{
				try
				{
					Send(writer, line);
				}
				catch (Exception exc)
				{
					m_iTCCP.OnError(this, exc);
				}
			}
			return true;
		}

		private void Accept()
		{
			try
			{
				while (true)
				{
					Thread thread = new Thread(Serve);
					thread.IsBackground = true;
					thread.Start(m_listener.AcceptTcpClient());
				}
			}
			catch (Exception)
			{
				// The listener was stopped by Close.
			}
		}

		private void Serve(object param)
		{
			TcpClient client = (TcpClient)param;
			Encoding encoding = new UTF8Encoding(false);
			StreamReader reader = new StreamReader(client.GetStream(), encoding);
			StreamWriter writer = new StreamWriter(client.GetStream(), encoding);
			writer.AutoFlush = true;
			writer.NewLine = "\r\n";
			try
			{
				string line;
				bool b_allowed = Connect(out line);
				Send(writer, line);
				if (!b_allowed)
					return;
				lock (m_clients)
					m_clients.Add(writer);
				m_iTCCP_TCP.IsConnected(true);
				m_iTCCP.OnState(this, TCCP_STATE.TCCP_STATE_CONNECT);
				while ((line = reader.ReadLine()) != null)
				{
					string reply = HandleRequest(line);
					if (reply != null)
						Send(writer, reply);
				}
			}
			catch (Exception exc)
			{
				m_iTCCP.OnError(this, exc);
			}
			finally
			{
				bool b_removed;
				lock (m_clients)
					b_removed = m_clients.Remove(writer);
				client.Close();
				if (b_removed)
					m_iTCCP_TCP.IsConnected(false);
			}
		}

		private static void Send(StreamWriter writer, string line)
		{
			lock (writer)
				writer.WriteLine(line);
		}
	}
}
