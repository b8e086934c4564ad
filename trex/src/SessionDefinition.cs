/*
 * Holds session field definitions for user fields and per-channel fields, loads them from an XPath
 * node, writes them back and checks them. Read rebuilds both lists, matching channelfield nodes to
 * channels by order and generating defaults for channels without one. Save writes userfield then
 * channelfield elements. Validate reports required fields that have no default value as a
 * comma-separated name list, or null when there are none.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Xml.XPath;
using System.Xml;

using tuclib.src;

namespace TReX
{
	/// <summary>
	/// Holds the user field and channel field definitions of a session.
	/// </summary>
	public class SessionDefinition
	{

		public const string XPATH_SESSIONDEFINITION = "sessiondefinition";
		public const string XPATH_SESSION           = "session";
		public const string XPATH_USERFIELD         = "userfield";
		public const string XPATH_CHANNELFIELD      = "channelfield";
	
		// session defintion params 
		private int        m_channels;
		private ArrayList m_sessionFieldDefinitionList;
		private ArrayList m_channelFieldList;

		public int Channels
		{
			get
			{
				return(m_channels);
			}
			set
			{
				m_channels = value;
			}
		}
	
		public ArrayList SessionFieldDefinitionList
		{
			get
			{
				return(m_sessionFieldDefinitionList);
			}
			set
			{
				m_sessionFieldDefinitionList = value;
			}
		}

		public ArrayList ChannelFieldList
		{
			get
			{
				return(m_channelFieldList);
			}
			set
			{
				m_channelFieldList = value;
			}
		}
		
		public SessionDefinition(int channels)
		{
			try
			{
				m_channels                    = channels;
				m_sessionFieldDefinitionList  = new ArrayList(); 
				m_channelFieldList            = new ArrayList();			
			}
			catch(Exception e)
			{
				throw e;
			}

		}

		/// <summary>
		/// A null iterator leaves the user field list empty and gives every channel a generated
		/// definition.
		/// </summary>
		public Boolean Read(XPathNodeIterator iter)
		{
			try
			{
			// INITIAL SESSION SETUP

			// iterate over current user definied fields read from file
			m_sessionFieldDefinitionList.Clear();
			XPathNodeIterator iterNavigator = null;
			if(iter!=null)
			{
				// iterate over current user definied fields read from file
				iterNavigator = iter.Current.Select(XPATH_USERFIELD);

				while (iterNavigator.MoveNext()) 
				{
				SessionFieldDefinition sessionField = new SessionFieldDefinition(iterNavigator);
				m_sessionFieldDefinitionList.Add(sessionField);
				}
				// This channelfield iterator is consumed in the loop below, one node per channel;
				// nodes beyond the channel count are never read.
				iterNavigator = iter.Current.Select(XPATH_CHANNELFIELD);
			}

			// populate initial channel field array with the user channel definition and defaults
			// generate selection item array
			ArrayList channels = new ArrayList();
			// The empty entry at index 0 makes channels[i] line up with "channel"+i. With 2
			// channels the list is "", "channel1", "channel2".
			channels.Add("");
			for(int i=1;i<=m_channels;i++)
			{
				channels.Add("channel" + i);
			}
			m_channelFieldList.Clear();
			for(int i=1;i<=m_channels;i++)
			{
				SessionFieldDefinition sessionField;
				// Once the nodes run out, MoveNext stays false, so each remaining channel gets a
				// generated definition with a new Guid.
				if (iterNavigator != null && iterNavigator.MoveNext())
				{
					sessionField = new SessionFieldDefinition(iterNavigator);
				}
				else
				{
					sessionField = new SessionFieldDefinition(Guid.NewGuid().ToString(), null,  null, 10, FIELD_TYPE.COMBOBOX, false, false, false, 10, channels, channels[i], channels[i], null);
				}
				// Name and caption are overwritten even on definitions read from the node, so
				// channel i is always named "channel"+i.
				sessionField.Name    = "channel" + i;
				sessionField.Caption = "Channel " + i;
				m_channelFieldList.Add(sessionField);
			}
			}
			catch (Exception e)
			{
				throw e;
			}
			return(true);
		}

		/// <summary>
		/// Writes only child elements into the writer's current element; the caller opens and
		/// closes the surrounding element.
		/// </summary>
		public bool Save(XmlTextWriter tw) 
		{
			try
			{
				foreach (SessionFieldDefinition sessionFieldDefinition in this.SessionFieldDefinitionList)
				{
					tw.WriteStartElement(XPATH_USERFIELD);
					sessionFieldDefinition.Save(tw);
					tw.WriteEndElement();
				}
				
				foreach (SessionFieldDefinition sessionFieldDefinition in this.ChannelFieldList)
				{
					tw.WriteStartElement(XPATH_CHANNELFIELD);
					sessionFieldDefinition.Save(tw);
					tw.WriteEndElement();
				}
			}
			catch(Exception e)
			{
				throw e;
			}
			return(true);
		}

	/// <summary>
	/// Every list item is cast to SessionFieldDefinition. A required field counts as missing when
	/// its default is null or an empty string. For required fields "a" and "b" with empty defaults,
	/// the result is "a, b".
	/// </summary>
	public string Validate(ArrayList list)
	{
		string result = null;
		try
		{
			bool noFirst = false;
			foreach (SessionFieldDefinition sessionFieldDefinition in list)
			{
				if (sessionFieldDefinition.Required)
				{
					if (sessionFieldDefinition.DefaultValue == null || (sessionFieldDefinition.DefaultValue is string && "" == (string)sessionFieldDefinition.DefaultValue))
					{
						// list this field as a field to fill in
						if (!noFirst)
						{
							noFirst = true;
						}
						else
						{
							result += ", ";
						}
						result += sessionFieldDefinition.Name;
					}
				}
			}
		}
		catch(Exception e)
		{
			throw e;
		}
		return(result);
	}
		/// <summary>
		/// Joins the two lists' results with ", ". For example, "a" and "channel1" give "a,
		/// channel1", and null results are skipped.
		/// </summary>
		public string Validate()
		{
			string result = null;
			try
			{
				
				string result1 = Validate(this.SessionFieldDefinitionList);
				if (result1 != null) result = result1;

				string result2 = Validate(this.ChannelFieldList);
				if (result2 != null)
				{
					if (result != null) result += ", ";
					result += result2;
				}

			}
			catch(Exception e)
			{
				throw e;
			}
			return(result);
		}
	}
}
