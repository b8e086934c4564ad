// Stand-in for the maker's tccp remote-control library: the protocol, its callbacks, identification and parameter lists.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace tccp
{
	public enum TCCP_STATE
	{
		TCCP_STATE_CONNECT
	}

	/// <summary>Callbacks of the protocol: the application answers the requests of a client.</summary>
	public interface ITCCP
	{
		bool OnState(TCCP tccp, TCCP_STATE state);
		void OnError(TCCP tccp, string error);
		void OnError(TCCP tccp, Exception exc);
		void OnTrace(TCCP tccp, string trace);
		bool OnIdentify(TCCP tccp, TCCPIdentification idy, out string state, out string stateInfo);
		bool OnHelp(TCCP tccp, out string help, out string state, out string stateInfo);
		bool OnConnect(TCCP tccp, TCCPIdentification idy, out string state, out string stateInfo);
		bool OnCall(TCCP tccp, string name, TCCPParamList paramList);
		bool OnFunction(TCCP tccp, string name, TCCPParamList paramListIn, out TCCPParamList paramListOut, out string state, out string stateInfo);
		bool OnProcess(TCCP tccp, string name, TCCPParamList paramListIn, out TCCPParamList paramListOut, out string state, out string stateInfo);
		bool OnSet(TCCP tccp, string name, TCCPParamList propertyList);
		bool OnGet(TCCP tccp, string name, TCCPParamList propertyListIn, out TCCPParamList propertyListOut, out string state, out string stateInfo);
		bool OnEvent(TCCP tccp, string name, TCCPParamList paramList);
		bool OnMessage(TCCP tccp, string text);
	}

	/// <summary>Callbacks of the TCP transport.</summary>
	public interface ITCCP_TCP
	{
		void IsConnected(bool b_connected);
	}

	/// <summary>Who the application is; sent to clients on connect and identify.</summary>
	public class TCCPIdentification
	{
		private static readonly string[] KEYS = { "name", "info", "version", "vendor", "type", "description" };
		private readonly string[] m_values;

		public TCCPIdentification(string name, string info, string version, string vendor, string type, string description)
		{
			m_values = new string[] { name, info, version, vendor, type, description };
		}

		public string Name { get { return m_values[0]; } set { m_values[0] = value; } }
		public string Info { get { return m_values[1]; } set { m_values[1] = value; } }

		internal TCCPParamList ToParamList()
		{
			TCCPParamList list = new TCCPParamList();
			for (int i = 0; i < KEYS.Length; i++)
				if (!String.IsNullOrEmpty(m_values[i]))
					list[KEYS[i]] = m_values[i];
			return list;
		}
	}

	/// <summary>Key/value parameters, written on the wire as key="value".</summary>
	public class TCCPParamList : Dictionary<string, string>
	{
		public TCCPParamList() { }

		public TCCPParamList(string key, string value)
		{
			this[key] = value;
		}

		public string GetValue(string key, string defaultValue)
		{
			string value;
			return TryGetValue(key, out value) ? value : defaultValue;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, string> pair in this)
				sb.Append(' ').Append(pair.Key).Append("=\"").Append(pair.Value).Append('"');
			return sb.ToString();
		}
	}

	/// <summary>
	/// The line protocol. A request is one line: a word (IDENTIFY, HELP, CALL, FUNCTION, PROCESS,
	/// SET, GET, EVT, MESSAGE), a name where the word takes one, then key=value or key="value"
	/// pairs (MESSAGE takes the rest of the line as its text). Each request is answered by one
	/// line "OK|ERR WORD [state "stateInfo"] [key="value" ...]"; events are sent as
	/// "EVT name id [key="value" ...]".
	/// </summary>
	public abstract class TCCP
	{
		private static readonly Regex TOKEN = new Regex("(?:([^\\s=\"]+)=)?(?:\"([^\"]*)\"|([^\\s\"]+))");

		protected ITCCP m_iTCCP;
		protected TCCPIdentification m_identification;

		protected TCCP(ITCCP iTCCP, TCCPIdentification identification)
		{
			m_iTCCP = iTCCP;
			m_identification = identification;
		}

		/// <summary>Sends an event line to every connected client.</summary>
		public abstract bool SendEVT(string name, int id, TCCPParamList paramList);

		protected string FormatEVT(string name, int id, TCCPParamList paramList)
		{
			return "EVT " + name + " " + id + (paramList == null ? "" : paramList.ToString());
		}

		/// <summary>Asks the application whether a new client may connect; gives the greeting line.</summary>
		protected bool Connect(out string greeting)
		{
			string state, stateInfo;
			bool ok = m_iTCCP.OnConnect(this, m_identification, out state, out stateInfo);
			greeting = Reply(ok, "CONNECT", state, stateInfo, m_identification.ToParamList());
			return ok;
		}

		/// <summary>Answers one request line.</summary>
		protected string HandleRequest(string line)
		{
			line = line.Trim();
			m_iTCCP.OnTrace(this, "< " + line);
			MatchCollection tokens = TOKEN.Matches(line);
			if (tokens.Count == 0)
				return null;
			string word = tokens[0].Value.ToUpperInvariant();
			string name = tokens.Count > 1 && !tokens[1].Groups[1].Success ? Value(tokens[1]) : "";
			TCCPParamList paramList = new TCCPParamList();
			foreach (Match token in tokens)
				if (token.Groups[1].Success)
					paramList[token.Groups[1].Value] = Value(token);

			string state = null, stateInfo = null;
			TCCPParamList paramListOut = null;
			bool ok;
			switch (word)
			{
				case "IDENTIFY":
					ok = m_iTCCP.OnIdentify(this, m_identification, out state, out stateInfo);
					paramListOut = m_identification.ToParamList();
					break;
				case "HELP":
					string help;
					ok = m_iTCCP.OnHelp(this, out help, out state, out stateInfo);
					paramListOut = new TCCPParamList("help", help);
					break;
				case "CALL":
					ok = m_iTCCP.OnCall(this, name, paramList);
					break;
				case "FUNCTION":
					ok = m_iTCCP.OnFunction(this, name, paramList, out paramListOut, out state, out stateInfo);
					break;
				case "PROCESS":
					ok = m_iTCCP.OnProcess(this, name, paramList, out paramListOut, out state, out stateInfo);
					break;
				case "SET":
					ok = m_iTCCP.OnSet(this, name, paramList);
					break;
				case "GET":
					ok = m_iTCCP.OnGet(this, name, paramList, out paramListOut, out state, out stateInfo);
					break;
				case "EVT":
					ok = m_iTCCP.OnEvent(this, name, paramList);
					break;
				case "MESSAGE":
					ok = m_iTCCP.OnMessage(this, line.Substring(tokens[0].Length).Trim());
					break;
				default:
					m_iTCCP.OnError(this, "Unknown request: " + line);
					return Reply(false, word, "-1", "Unknown request", null);
			}
			return Reply(ok, word, state, stateInfo, paramListOut);
		}

		private static string Value(Match token)
		{
			return token.Groups[2].Success ? token.Groups[2].Value : token.Groups[3].Value;
		}

		private static string Reply(bool ok, string word, string state, string stateInfo, TCCPParamList paramList)
		{
			return (ok ? "OK " : "ERR ") + word
				+ (state == null ? "" : " " + state + " \"" + stateInfo + "\"")
				+ (paramList == null ? "" : paramList.ToString());
		}
	}
}
