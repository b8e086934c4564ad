/*
 * Models wizard session fields and central settings that are read from and written to XML.
 * SessionFieldDefinition is built from an XPath node's attributes and child data elements. Save
 * writes it back with the same attribute names, so a saved definition can be read again by the
 * XPath constructor. CentralSettings.Read looks up a fixed set of named child elements under one
 * node and turns each into a CentralSetting holding name, info, value and data strings. The
 * remaining types are small holders: they pair definitions with the WinForms controls that edit
 * and validate them, carry display and actual values, or subclass standard controls to keep one
 * extra value.
 */
using System;
using System.Collections;
using System.Resources;
using System.Xml;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Collections.Generic;


namespace TReX
{
	/// <summary>
	/// Groups the controls of one wizard page by the field definition they edit.
	/// SessionFieldDefinition does not override Equals or GetHashCode, so keys match by reference,
	/// and a lookup needs the same definition object that was added.
	/// </summary>
	public class WizardPageContainer
	{
        private Dictionary<SessionFieldDefinition, List<ControlValidationPair>> m_sessionFieldDefinitions;
        public Dictionary<SessionFieldDefinition, List<ControlValidationPair>> SessionFieldDefinitions
        {
            set { m_sessionFieldDefinitions = value; }
            get { return m_sessionFieldDefinitions; }
        }

        public WizardPageContainer()
        {
            // Starts with an empty dictionary so callers can add entries at once; the other
            // constructor stores whatever it is given, including null.
            SessionFieldDefinitions = new Dictionary<SessionFieldDefinition, List<ControlValidationPair>>();
        }
        
        public WizardPageContainer(Dictionary<SessionFieldDefinition, List<ControlValidationPair>> sessionFieldDefinitions)
        {
            SessionFieldDefinitions = sessionFieldDefinitions;
        }


    }
	
	/// <summary>
	/// Links an input control with an optional second control used for its validation.
	/// </summary>
	public class ControlValidationPair
	{
		private Control m_inputControl;
		private Control m_validationControl;
		
		public Control InputControl
		{
			set { m_inputControl = value; }
			get { return m_inputControl; }
		}
		
		public Control ValidationControl
		{
			set { m_validationControl = value; }
			get { return m_validationControl; }
		}
		
		public ControlValidationPair()
		{
		}
		
		public ControlValidationPair(Control inputControl, Control validationControl)
		{
			InputControl = inputControl;
			ValidationControl = validationControl;
		}
		
		/// <summary>
		/// Leaves ValidationControl null, so code using the pair must check it before use.
		/// </summary>
		public ControlValidationPair(Control inputControl) : this(inputControl, null)
		{
		}
		
	}


	/// <summary>
	/// Holds one definition together with its input and validation controls, the same data as a
	/// ControlValidationPair plus the definition itself.
	/// </summary>
	public class SessionFieldDefinitionValidation
	{
		private SessionFieldDefinition m_sessionFieldDefinition;
		private Control m_inputControl;
		private Control m_validationControl;
		
		public SessionFieldDefinition SessionFieldDefinition
		{
			set { m_sessionFieldDefinition = value; }
			get { return m_sessionFieldDefinition; }
		}
		
		public Control InputControl
		{
			set { m_inputControl = value; }
			get { return m_inputControl; }
		}
		
		public Control ValidationControl
		{
			set { m_validationControl = value; }
			get { return m_validationControl; }
		}

        public SessionFieldDefinitionValidation()
        {
        }

		public SessionFieldDefinitionValidation(SessionFieldDefinition sessionFieldDefinition, Control inputControl, Control validationControl)
		{
			SessionFieldDefinition = sessionFieldDefinition;
			InputControl = inputControl;
			ValidationControl = validationControl;
		}
	}
	
	/// <summary>
	/// Keeps the value shown to the user apart from the value stored; both are untyped and may be
	/// null.
	/// </summary>
	public class SessionFieldDefinitionDisplay
	{
		private object m_displayValue;
		private object m_actualValue;
		
		public object DisplayValue
		{
			set { m_displayValue = value; }
			get { return m_displayValue; }
		}
		
		public object ActualValue
		{
			set { m_actualValue = value; }
			get { return m_actualValue; }
		}
		
		public SessionFieldDefinitionDisplay()
		{
		}
		
		public SessionFieldDefinitionDisplay(object displayValue, object actualValue)
		{
			DisplayValue = displayValue;
			ActualValue = actualValue;
		}
	}
	
	/// <summary>
	/// Label that carries a reference to another control; it has no parameterless constructor, so
	/// the target is given when the label is created, though it may still be null.
	/// </summary>
	public class WizardLabel : Label
	{
	
		private Control m_focusControl;
		
		public Control FocusControl
		{
			set { m_focusControl = value; }
			get { return m_focusControl; }
		}
		
		public WizardLabel(Control focusControl)
		{
			FocusControl = focusControl;
		}
	}
	
	/// <summary>
	/// RadioButton that keeps a second string besides its displayed Text, set at construction and
	/// changeable later.
	/// </summary>
	public class WizardRadioButton : RadioButton
	{	
		private string m_hiddenText;
		
		public string HiddenText
		{
			set { m_hiddenText = value; }
			get { return m_hiddenText; }
		}
		
		public WizardRadioButton(string hiddenText)
		{
			HiddenText = hiddenText;
		}
	}
	
	
	/// <summary>
	/// ComboBox that keeps an earlier selection index; it is 0 until set, which is also a valid
	/// index rather than a "no selection" marker.
	/// </summary>
	public class WizardComboBox : ComboBox
	{
		private int m_previousSelectedIndex;
		
		public int PreviousSelectedIndex
		{
			set { m_previousSelectedIndex = value; }
			get { return m_previousSelectedIndex; }
		}
	}
	
	/// <summary>
	/// TextBox that keeps an earlier text; it is null until set.
	/// </summary>
	public class WizardTextBox : TextBox
	{
		private string m_previousText;
		
		public string PreviousText
		{
			set { m_previousText = value; }
			get { return m_previousText; }
		}
	}
	
	
	/// <summary>
	/// Describes one wizard field: its identity, caption, control type, flags, size limits, list of
	/// allowed data values, and its default, first and last selected values. It is read from XML by
	/// the XPath constructor and written back by Save.
	/// </summary>
	public class SessionFieldDefinition
	{
		#region XPath string constants

		/// <summary>
		/// Attribute and element names shared by the XPath constructor and Save, so changing one
		/// changes both the reading and the writing of the file format.
		/// </summary>
		private const string XPATH_ID		= "id";
		private const string XPATH_NAME		= "name";
		private const string XPATH_CAPTION	= "caption";
		private const string XPATH_TYPE		= "type";
		private const string XPATH_REQUIRED	= "required";
		private const string XPATH_FIXED	= "fixed";
		private const string XPATH_ADJUSTABLE	= "adjustable";
		private const string XPATH_MAXLENGTH= "maxlength";
		private const string XPATH_WIDTH		= "width";
		private const string XPATH_DATA		= "data";
		private const string XPATH_DEFAULT	= "default";
		private const string XPATH_FIRST	= "first";
		
		#endregion
		
		
		#region Control type constants

		/// <summary>
		/// Lowercase type names matched case-sensitively by MapControlType; "TextBox" or "Button"
		/// would not match them.
		/// </summary>
		private const string TYPE_BUTTON	= "button";
		private const string TYPE_TEXTBOX	= "textbox";
		private const string TYPE_LABEL	= "label";
		private const string TYPE_CHECKBOX	= "checkbox";
		private const string TYPE_COMBOBOX	= "combobox";
		private const string TYPE_DATETIME	= "datetime";
		private const string TYPE_RADIOBUTTON= "radiobutton";
		
		#endregion

	
		
		#region Private data members
		
		private string				m_id;
		private string				m_name;
		private string				m_caption;
		private FIELD_TYPE			m_type;
		private bool				m_b_required;
		private bool				m_b_fixed;
		private bool				m_b_adjustable;
		private int					m_maxlength;
		private int					m_width;
		private ArrayList 			m_dataList;
		/// <summary>
		/// DefaultValue and FirstValue hold strings for most types but boxed bools for checkboxes
		/// after reading from XML, as chosen in the constructor switch.
		/// </summary>
		private object				m_defaultValue;
		private object				m_firstValue;
		/// <summary>
		/// Never set by the XPath constructor and never written by Save; only the full constructor
		/// and the property set it.
		/// </summary>
		private	object				m_lastSelectedValue;
		
		#endregion
				
		#region Public data accessors
		
		public string Id
		{
			set { m_id = value; }
			get { return m_id; }
		}
		
		public string Name
		{
			set { m_name = value; }
			get { return m_name; }
		}

		public string Caption
		{
			set { m_caption = value; }
			get { return m_caption; }
		}
		
		/// <summary>
		/// Converts through the two MapControlType overloads, so an unknown string is stored as
		/// TEXTBOX and reads back as "textbox".
		/// </summary>
		public string TypeString
		{
			set
			{
				m_type = SessionFieldDefinition.MapControlType(value);
			}
			get
			{
				return SessionFieldDefinition.MapControlType(m_type);
			}
		}
		
		/// <summary>
		/// Setting Type directly skips the string mapping, and DefaultValue and FirstValue are not
		/// re-derived when the type changes.
		/// </summary>
		public FIELD_TYPE Type
		{
			set { m_type = value; }
			get { return m_type; }
		}
		
		public bool Required
		{
			set { m_b_required = value; }
			get { return m_b_required; }
		}
		
		public bool Fixed
		{
			set { m_b_fixed= value; }
			get { return m_b_fixed; }
		}
		
		public bool 		Adjustable
		{
			set { m_b_adjustable = value; }
			get { return m_b_adjustable;}
		}
		
		public int			Maxlength
		{
			// Any value of zero or less becomes 10; for example a maxlength of 0 or -3 is stored
			// as 10, while 1 stays 1.
			set { m_maxlength = value > 0 ? value : 10 ; }
			get { return m_maxlength; }
		}

        public int Width
        {
            // Same clamping as Maxlength: a width of -5 is stored as 10.
            set { m_width = value > 0 ? value : 10; }
			get { return m_width; }
		}
		
		/// <summary>
		/// The XPath constructor always sets a list here, while the full constructor may set null,
		/// which is why Save and the radio rules check for null.
		/// </summary>
		public ArrayList DataList
		{
			set { m_dataList = value; }
			get { return m_dataList; }
		}
		
		public object DefaultValue
		{
			set { m_defaultValue = value; }
			get { return m_defaultValue; }
		}
		
	    public object FirstValue
		{
			set { m_firstValue = value; }
			get { return m_firstValue; }
		}
		
		public object LastSelectedValue
		{
			set { m_lastSelectedValue = value; }
			get { return m_lastSelectedValue; }
		}
		
		#endregion
		
		/// <summary>
		/// Convert the node selected from XPathnIterator into Session Field object
		/// </summary>
		public SessionFieldDefinition(XPathNodeIterator iterField)
		{
			try
			{
				// The third argument of each helper call is the fallback value passed for that
				// attribute; for the id it is a new GUID string created on every call.
				Id = FlexXML.FlexXML.GetAttributeString(iterField, XPATH_ID, System.Guid.NewGuid().ToString());
				Name = FlexXML.FlexXML.GetAttributeString(iterField, XPATH_NAME, "NoName");
				Caption = FlexXML.FlexXML.GetAttributeString(iterField, XPATH_CAPTION, "NoCaption");
				// The fallback type is "combobox", but a type string that is not one of the TYPE_
				// names maps to TEXTBOX; for example "slider" becomes TEXTBOX.
				Type = SessionFieldDefinition.MapControlType(FlexXML.FlexXML.GetAttributeString(iterField, XPATH_TYPE, TYPE_COMBOBOX));
				Required = FlexXML.FlexXML.GetAttributeBool(iterField, XPATH_REQUIRED, false);
				Fixed = FlexXML.FlexXML.GetAttributeBool(iterField, XPATH_FIXED, false);
				Adjustable = FlexXML.FlexXML.GetAttributeBool(iterField, XPATH_ADJUSTABLE, false);
				// These go through the Maxlength and Width setters, so a value of 0 or less read
				// from the file becomes 10.
				Maxlength = FlexXML.FlexXML.GetAttributeInt(iterField, XPATH_MAXLENGTH, 10);
				Width = FlexXML.FlexXML.GetAttributeInt(iterField, XPATH_WIDTH, 10);
				// DataList is a new list here, not null, even when the node has no data children.
				DataList = new ArrayList();
				
				// Selects data child elements relative to the current node, so iterField must
				// already be positioned on the field element.
				XPathNodeIterator iterData = iterField.Current.Select(XPATH_DATA);

				while (iterData.MoveNext()) 
				{
					// Values are kept as strings in document order; Current.Value is the element's
					// text content.
					DataList.Add(iterData.Current.Value);
				}
                // Chooses what DefaultValue and FirstValue hold by control type: strings for
                // text-like types, bools for checkboxes, strings checked against the data list for
                // radio buttons, and null for DATETIME.
                switch (Type)
                {
                    case FIELD_TYPE.BUTTON:     // Fall through!
                    case FIELD_TYPE.TEXTBOX:    // Fall through!
                    case FIELD_TYPE.LABEL:      // Fall through!
                    case FIELD_TYPE.COMBOBOX:    // Fall through!
                        // For these types the fallback passed is null, so an absent attribute
                        // leaves the value null.
                        DefaultValue = FlexXML.FlexXML.GetAttributeString(iterField, XPATH_DEFAULT, null);
                        FirstValue = FlexXML.FlexXML.GetAttributeString(iterField, XPATH_FIRST, null);
                        break;

                    case FIELD_TYPE.CHECKBOX:
                        // Here the values become boxed bools, which Save later tests by comparing
                        // their ToString() text with "true" and "false" regardless of case.
                        DefaultValue = FlexXML.FlexXML.GetAttributeBool(iterField, XPATH_DEFAULT, false);
                        FirstValue = FlexXML.FlexXML.GetAttributeBool(iterField, XPATH_FIRST, false);
                        break;
                    
                    case FIELD_TYPE.RADIOBUTTON:
                        DefaultValue = FlexXML.FlexXML.GetAttributeString(iterField, XPATH_DEFAULT, null);
                        FirstValue = FlexXML.FlexXML.GetAttributeString(iterField, XPATH_FIRST, null);
                        // A radio default must be one of the data values, otherwise it is replaced
                        // by the first one. For example, data "A","B" with default "C" or no
                        // default gives "A". With an empty data list the value stays as read,
                        // possibly null.
                        if((DataList != null) && (DataList.Count > 0) && (!DataList.Contains(DefaultValue)))
                        {
                            DefaultValue = DataList[0];
                        }
                        // The same rule applies to the first value, independently of the default.
                        if((DataList != null) && (DataList.Count > 0) && (!DataList.Contains(FirstValue)))
                        {
                            FirstValue = DataList[0];
                        }
                        break;

                    // DATETIME, and any enum value not listed above, ends here with no default or
                    // first value.
                    default:
                        DefaultValue = null;
                        FirstValue = null;
                        break;
                }
			}
			catch (Exception e)
			{
				throw e;
			}
		}
		
		/// <summary>
		/// Matching is exact and case-sensitive; any other string, including null, maps to TEXTBOX.
		/// </summary>
		public static FIELD_TYPE MapControlType(string typeString)
		{
			switch (typeString)
			{
                case TYPE_BUTTON:	    return FIELD_TYPE.BUTTON;
                case TYPE_TEXTBOX:      return FIELD_TYPE.TEXTBOX;
                case TYPE_LABEL:	    return FIELD_TYPE.LABEL;
                case TYPE_CHECKBOX:     return FIELD_TYPE.CHECKBOX;
                case TYPE_COMBOBOX:     return FIELD_TYPE.COMBOBOX;
                case TYPE_DATETIME:     return FIELD_TYPE.DATETIME;
                case TYPE_RADIOBUTTON:  return FIELD_TYPE.RADIOBUTTON; 
				default:				return FIELD_TYPE.TEXTBOX;
			}
		}
		
		/// <summary>
		/// Inverse of the string overload: the two agree on all seven names, so "datetime" maps to
		/// DATETIME and back to "datetime". An enum value outside the listed cases gives "textbox".
		/// </summary>
		public static string MapControlType(FIELD_TYPE type)
		{
			switch(type)
			{
                case FIELD_TYPE.BUTTON:         return TYPE_BUTTON;
                case FIELD_TYPE.TEXTBOX:        return TYPE_TEXTBOX;
                case FIELD_TYPE.LABEL:          return TYPE_LABEL;
                case FIELD_TYPE.CHECKBOX:       return TYPE_CHECKBOX;
                case FIELD_TYPE.COMBOBOX:       return TYPE_COMBOBOX;
                case FIELD_TYPE.DATETIME:       return TYPE_DATETIME;
                case FIELD_TYPE.RADIOBUTTON:    return TYPE_RADIOBUTTON;
                default:                        return TYPE_TEXTBOX;
			}
		}

        /// <summary>
        /// Builds a definition from given values without reading XML. Width and Maxlength still
        /// pass through their setters, so values of 0 or less become 10; the data list reference is
        /// stored as given and may be null.
        /// </summary>
        public SessionFieldDefinition(string id,
                                      string name,
                                      string caption,
                                      int width,
                                      FIELD_TYPE type,
                                      bool b_required,
                                      bool b_fixed,
                                      bool b_adjustable,
                                      int maxlength,
                                      ArrayList dataList,
                                      object defaultValue,
                                      object firstValue,
                                      object lastSelectedValue)
		{
			try
			{
				Id = id;
				Name = name;
				Caption = caption;
                Width = width;
				Type = type;
				Required = b_required;
                Fixed = b_fixed;
                Adjustable = b_adjustable;
				Maxlength = maxlength;
				DataList = dataList;
				DefaultValue = defaultValue;
                FirstValue = firstValue;
                LastSelectedValue = lastSelectedValue;
			}
			catch (Exception e)
			{
				throw e;
			}
		}
		

		
		/// <summary>
		/// Save the SessionField as a session configuration file
		/// </summary>
		public void Save (XmlTextWriter tw)
		{
			try 
			{
				// Writes attributes onto the element currently open in tw, so the caller must
				// start that element before calling and end it afterwards. Attributes come before
				// the data child elements because XmlTextWriter does not accept attributes once
				// child content has been written.
				tw.WriteAttributeString(XPATH_ID, Id);
				tw.WriteAttributeString(XPATH_NAME, Name);
				tw.WriteAttributeString(XPATH_CAPTION, Caption);
				tw.WriteAttributeString(XPATH_TYPE, TypeString);
				// Booleans are written with bool.ToString(), which gives "True" or "False".
				tw.WriteAttributeString(XPATH_REQUIRED, Required.ToString());
				tw.WriteAttributeString(XPATH_FIXED, Fixed.ToString());
				tw.WriteAttributeString(XPATH_ADJUSTABLE, Adjustable.ToString());
				tw.WriteAttributeString(XPATH_MAXLENGTH, Maxlength.ToString());
				tw.WriteAttributeString(XPATH_WIDTH, Width.ToString());

				// When DefaultValue is null, neither default nor first is written, even if
				// FirstValue is set.
				if (DefaultValue != null)
				{
					// DATETIME has no case here, so neither attribute is written for it.
					switch(Type)
					{
                        case FIELD_TYPE.BUTTON:         // Fall through!
                        case FIELD_TYPE.TEXTBOX:        // Fall through!
                        case FIELD_TYPE.LABEL:          // Fall through!
                        case FIELD_TYPE.COMBOBOX:         // Fall through!
                            // The casts require DefaultValue to be a string and FirstValue a
                            // string or null; a boxed bool in either would throw
                            // InvalidCastException.
                            tw.WriteAttributeString(XPATH_DEFAULT, (string)DefaultValue);
                            tw.WriteAttributeString(XPATH_FIRST, (string)FirstValue);
                            break;
                        case FIELD_TYPE.CHECKBOX:
                            // Accepts "true" or "false" in any case, so a boxed bool true, whose
                            // text is "True", is written as "True". Any other value falls back to
                            // the first data value, or to "False" when there is no data.
                            if(DefaultValue.ToString().ToLower().Equals("true") ||
                                DefaultValue.ToString().ToLower().Equals("false"))
                            {
                                tw.WriteAttributeString(XPATH_DEFAULT, DefaultValue.ToString());
                            }
                            else if ((DataList != null) && (DataList.Count > 0))
                            {
                                tw.WriteAttributeString(XPATH_DEFAULT, DataList[0].ToString());
                            }
                            else
                            {
                                tw.WriteAttributeString(XPATH_DEFAULT, false.ToString());
                            }

                            // A null first value falls back like any other value that is not
                            // "true" or "false".
                            if(FirstValue != null && (FirstValue.ToString().ToLower().Equals("true") ||
                                FirstValue.ToString().ToLower().Equals("false")))
                            {
                                tw.WriteAttributeString(XPATH_FIRST, FirstValue.ToString());
                            }
                            else if ((DataList != null) && (DataList.Count > 0))
                            {
                                tw.WriteAttributeString(XPATH_FIRST, DataList[0].ToString());
                            }
                            else
                            {
                                tw.WriteAttributeString(XPATH_FIRST, false.ToString());
                            }
                            break;
                        case FIELD_TYPE.RADIOBUTTON:
                            // A radio default is written only if it is among the data values,
                            // otherwise the first data value is written; with no data values the
                            // default attribute is left out entirely.
                            if((DataList != null) && (DataList.Contains(DefaultValue)))
                            {
                                tw.WriteAttributeString(XPATH_DEFAULT, DefaultValue.ToString());
                            }
                            else if((DataList != null) && (DataList.Count > 0))
                            {
                                tw.WriteAttributeString(XPATH_DEFAULT, DataList[0].ToString());
                            }
                            // The first value follows the same rule; a null FirstValue is not
                            // found in a list read from XML, so it is replaced by the first data
                            // value.
                            if ((DataList != null) && (DataList.Contains(FirstValue)))
                            {
                                tw.WriteAttributeString(XPATH_FIRST, FirstValue.ToString());
                            }
                            else if ((DataList != null) && (DataList.Count > 0))
                            {
                                tw.WriteAttributeString(XPATH_FIRST, DataList[0].ToString());
                            }
                            break;
					}
				}
				
				if (DataList != null)
				{
					// The foreach casts each item to string, so a non-string item, which is
					// possible when DataList comes from the full constructor, throws
					// InvalidCastException.
					foreach(string d in DataList)
					{
						tw.WriteElementString(XPATH_DATA, d);
					}
				}
			}
			catch(Exception e)
			{
				throw e;
			}
		}
		
	}
	
    /// <summary>
    /// A name and string value pair; both are null after the parameterless constructor.
    /// </summary>
    public class SessionField
    {
        #region Private data members

        private string m_name;
        private string m_value;

        #endregion

        #region Public data accessors

        public string Name
        {
            set { m_name = value; }
            get { return m_name; }
        }

        public string Value
        {
            set { m_value = value; }
            get { return m_value; }
        }

        #endregion

        public SessionField()
        {
            m_name = null;
            m_value = null;
        }

        public SessionField(string name, string value)
        {
            m_name = name;
            m_value = value;
        }

    }

    /// <summary>
    /// ArrayList whose Add overloads create, append and return a new SessionField; the inherited
    /// Add(object) is still available, so items are not guaranteed to be SessionField.
    /// </summary>
    public class SessionFieldList : ArrayList
    {
        /// <summary>
        /// Returns the added empty field so the caller can fill in Name and Value afterwards.
        /// </summary>
        public SessionField Add()
        {
            try
            {
                SessionField d = new SessionField();
                base.Add(d);
                return d;
            }
            catch(Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Stores name and value as given, with no check for an existing entry of the same name, so
        /// a name can appear more than once.
        /// </summary>
        public SessionField Add(string name, string value)
        {
            try
            {
                SessionField d = new SessionField(name, value);
                base.Add(d);
                return d;
            }
            catch(Exception e)
            {
                throw e;
            }
        }
    }
	
	
	
	
	/// <summary>
	/// One named setting read from an XML element: name, info and value attributes plus the text of
	/// any data children. Value is typed object but holds a string after reading.
	/// </summary>
	public class CentralSetting
	{
		#region XPath string constants

		private const string XPATH_NAME		= "name";
		private const string XPATH_INFO		= "info";
		private const string XPATH_VALUE	= "value";
		private const string XPATH_DATA		= "data";
		
		#endregion
		
		private string		m_name;
		private string		m_info;
		private object		m_value;
		private ArrayList 	m_dataList;
		
		public string Name
		{
			set { m_name = value; }
			get { return m_name; }
		}
		
		public string Info
		{
			set { m_info = value; }
			get { return m_info; }
		}
		
		public object Value
		{
			set { m_value = value; }
			get { return m_value; }
		}
		
		public ArrayList DataList
		{
			set { m_dataList = value; }
			get { return m_dataList; }
		}
		
		public CentralSetting(XPathNodeIterator iterField)
		{
			try
			{
				// The empty string is the fallback passed for each of the three attributes.
				Name = FlexXML.FlexXML.GetAttributeString(iterField, XPATH_NAME, "");
				Info = FlexXML.FlexXML.GetAttributeString(iterField, XPATH_INFO, "");
				Value = FlexXML.FlexXML.GetAttributeString(iterField, XPATH_VALUE, "");
				// If any step throws, the exception is swallowed and the object keeps whatever was
				// set before it; DataList stays null if the failure comes before this line.
				DataList = new ArrayList();
				
				// Reads data children relative to the current node, so iterField must already be
				// on the setting's element.
				XPathNodeIterator iterData = iterField.Current.Select(XPATH_DATA);

				while (iterData.MoveNext()) 
				{
					DataList.Add(iterData.Current.Value);
				}
			}
			catch(Exception)
			{
			}
		}
	}
	
	/// <summary>
	/// Holds a fixed set of central settings, each read from the child element named by the
	/// matching constant.
	/// </summary>
	public class CentralSettings
	{
		#region XPath string constants

		/// <summary>
		/// Names of the child elements that Read looks up under the node it is given.
		/// </summary>
		public const string XPATH_CENTRALSETTINGS= "centralcentralsettings";
		public const string XPATH_ROOMLIST = "centralroomlist";
		public const string XPATH_COUNTRYLIST = "centralcountrylist";
		public const string XPATH_EXPORTENABLED = "centralexportenabled";
		public const string XPATH_EXPORTMETHOD = "centralexportmethod";
		public const string XPATH_EXPORTSOURCE = "centralexportsource";
        public const string XPATH_EXPORT_FTP_SERVER_IP = "centralexportFTPServerIP";
        public const string XPATH_EXPORT_FTP_SERVER_PORT = "centralexportFTPServerPort";
        public const string XPATH_EXPORT_FTP_MAKEDIRECTORYCOMMAND = "centralexportFTPmakedirectorycommand";
        public const string XPATH_EXPORT_FTP_CHANGEDIRECTORYCOMMAND = "centralexportFTPchangedirectorycommand";
		public const string XPATH_EXPORT_SMB_PATH = "centralexportSMBPath";
		public const string XPATH_EXPORTDIRECTORYTEMPLATE = "centralexportdirectorytemplate";
		public const string XPATH_EXPORTUSER = "centralexportuser";
		public const string XPATH_EXPORTPASSWORD = "centralexportpassword";
		public const string XPATH_EXPORTERRORMESSAGE = "centralexporterrormessage";
		public const string XPATH_EXPORT_DISPLAY_ERRORMESSAGEBOX = "centralexportdisplayerrormessagebox";
		public const string XPATH_EXPORT_MAX_RETRIES = "centralexportmaxretries";
		
		
		public const string XPATH_MARKER_FILE_TEMPLATE = "centralmarkerfiletemplate";
		public const string XPATH_CHANNEL_FILE_TEMPLATE = "centralchannelfiletemplate";
		public const string XPATH_ARCHIVE_FILE_TEMPLATE = "centralarchivefiletemplate";
		public const string XPATH_OVERLAP_WHEN_SPLITTING = "centraloverlapwhensplitting";

	
		#endregion
		
		private CentralSetting		m_roomList;
		private CentralSetting		m_countryList;
		private CentralSetting		m_exportEnabled;
		private CentralSetting		m_exportMethod;
		private CentralSetting		m_exportSource;

		private CentralSetting	m_exportFTPServerIP;
		private CentralSetting	m_exportFTPServerPort;
		private CentralSetting	m_exportFTPmakedirectorycommand;
		private CentralSetting	m_exportFTPchangedirectorycommand;

		private CentralSetting	m_exportSMBPath;
		private CentralSetting	m_exportDirectoryTemplate;
		private CentralSetting	m_exportUser;
		private CentralSetting	m_exportPassword;
		private CentralSetting	m_exportErrorMessage;
		private CentralSetting	m_exportDisplayErrorMessageBox;
		private CentralSetting	m_exportMaxRetries;
		
		
		private CentralSetting		m_markerFileTemplate;
		private CentralSetting		m_channelFileTemplate;
		private CentralSetting		m_archiveFileTemplate;
		private CentralSetting		m_overlapWhenSplitting;
		
		
		public CentralSetting RoomList
		{
			set { m_roomList = value; }
			get { return m_roomList; }
		}
		
		public CentralSetting CountryList
		{
			set { m_countryList = value; }
			get { return m_countryList; }
		}
		
		public CentralSetting ExportEnabled
		{
			set { m_exportEnabled = value; }
			get { return m_exportEnabled; }
		}
		
		public CentralSetting ExportMethod
		{
			set { m_exportMethod = value; }
			get { return m_exportMethod; }
		}
		
		public CentralSetting ExportSource
		{
			set { m_exportSource = value; }
			get { return m_exportSource; }
		}

		public CentralSetting ExportFTPServerIP
		{
			set { m_exportFTPServerIP = value; }
			get { return m_exportFTPServerIP; }
		}

		public CentralSetting ExportFTPServerPort
		{
			set { m_exportFTPServerPort = value; }
			get { return m_exportFTPServerPort; }
		}

		public CentralSetting ExportFTPmakedirectorycommand
		{
			set { m_exportFTPmakedirectorycommand = value; }
			get { return m_exportFTPmakedirectorycommand; }
		}

		public CentralSetting ExportFTPchangedirectorycommand
		{
			set { m_exportFTPchangedirectorycommand = value; }
			get { return m_exportFTPchangedirectorycommand; }
		}

		public CentralSetting ExportSMBPath
		{
			set { m_exportSMBPath = value; }
			get { return m_exportSMBPath; }
		}
		
		public CentralSetting ExportDirectoryTemplate
		{
			set { m_exportDirectoryTemplate = value; }
			get { return m_exportDirectoryTemplate; }
		}
		
		public CentralSetting ExportUser
		{
			set { m_exportUser = value; }
			get { return m_exportUser; }
		}

		
		public CentralSetting ExportPassword
		{
			set { m_exportPassword = value; }
			get { return m_exportPassword; }
		}
		
		public CentralSetting ExportErrorMessage
		{
			set { m_exportErrorMessage = value; }
			get { return m_exportErrorMessage; }
		}
		
		public CentralSetting ExportDisplayErrorMessageBox
		{
			set { m_exportDisplayErrorMessageBox = value; }
			get { return m_exportDisplayErrorMessageBox; }
		}
		
		public CentralSetting ExportMaxRetries
		{
			set { m_exportMaxRetries = value; }
			get { return m_exportMaxRetries; }
		}
		
		public CentralSetting MarkerFileTemplate
		{
			set { m_markerFileTemplate = value; }
			get { return m_markerFileTemplate; }
		}
		
		public CentralSetting ChannelFileTemplate
		{
			set { m_channelFileTemplate = value; }
			get { return m_channelFileTemplate; }
		}
		
		public CentralSetting ArchiveFileTemplate
		{
			set { m_archiveFileTemplate = value; }
			get { return m_archiveFileTemplate; }
		}
		
		public CentralSetting OverlapWhenSplitting
		{
			set { m_overlapWhenSplitting = value; }
			get { return m_overlapWhenSplitting; }
		}
		
		/// <summary>
		/// For each name, selects the matching children, moves to the first one and builds a
		/// CentralSetting from it. Any exception ends reading silently and leaves the settings not
		/// yet reached unchanged, null on a first read. A null iterator leaves every setting
		/// unchanged.
		/// </summary>
		public void Read(XPathNodeIterator iter)
		{
			try 
			{
				XPathNodeIterator iterCentralSetting = null;
				if (iter != null) 
				{
					iterCentralSetting = iter.Current.Select(XPATH_ROOMLIST);
					// Positions the new iterator on the first matching element, and CentralSetting
					// reads from its Current, so this call must come before the constructor. The
					// result of MoveNext is not checked, and any later elements with the same name
					// are ignored.
					iterCentralSetting.MoveNext();
					RoomList = new CentralSetting(iterCentralSetting);
					iterCentralSetting = iter.Current.Select(XPATH_COUNTRYLIST);
					iterCentralSetting.MoveNext();
					CountryList = new CentralSetting(iterCentralSetting);
					iterCentralSetting = iter.Current.Select(XPATH_EXPORTENABLED);
					iterCentralSetting.MoveNext();
					ExportEnabled = new CentralSetting(iterCentralSetting);
					iterCentralSetting = iter.Current.Select(XPATH_EXPORTMETHOD);
					iterCentralSetting.MoveNext();
					ExportMethod = new CentralSetting(iterCentralSetting);
					iterCentralSetting = iter.Current.Select(XPATH_EXPORTSOURCE);
					iterCentralSetting.MoveNext();
					ExportSource = new CentralSetting(iterCentralSetting);
 
					// The FTP settings are read like the others; the order of reads matters only
					// when one fails, since every read after it is then skipped.
					iterCentralSetting = iter.Current.Select(XPATH_EXPORT_FTP_SERVER_IP);
					iterCentralSetting.MoveNext();
					ExportFTPServerIP = new CentralSetting(iterCentralSetting);
					iterCentralSetting = iter.Current.Select(XPATH_EXPORT_FTP_SERVER_PORT);
					iterCentralSetting.MoveNext();
					ExportFTPServerPort = new CentralSetting(iterCentralSetting);
					iterCentralSetting = iter.Current.Select(XPATH_EXPORT_FTP_MAKEDIRECTORYCOMMAND);
					iterCentralSetting.MoveNext();
					ExportFTPmakedirectorycommand = new CentralSetting(iterCentralSetting);
					iterCentralSetting = iter.Current.Select(XPATH_EXPORT_FTP_CHANGEDIRECTORYCOMMAND);
					iterCentralSetting.MoveNext();
					ExportFTPchangedirectorycommand = new CentralSetting(iterCentralSetting);

					iterCentralSetting = iter.Current.Select(XPATH_EXPORT_SMB_PATH);
					iterCentralSetting.MoveNext();
					ExportSMBPath = new CentralSetting(iterCentralSetting);
					iterCentralSetting = iter.Current.Select(XPATH_EXPORTDIRECTORYTEMPLATE);
					iterCentralSetting.MoveNext();
					ExportDirectoryTemplate = new CentralSetting(iterCentralSetting);
					iterCentralSetting = iter.Current.Select(XPATH_EXPORTUSER);
					iterCentralSetting.MoveNext();
					ExportUser = new CentralSetting(iterCentralSetting);
					
					
					// Each setting gets its own Select from iter.Current, so the reads are
					// independent of one another apart from that shared failure behaviour.
					iterCentralSetting = iter.Current.Select(XPATH_EXPORTPASSWORD);
					iterCentralSetting.MoveNext();
					ExportPassword = new CentralSetting(iterCentralSetting);
					iterCentralSetting = iter.Current.Select(XPATH_EXPORTERRORMESSAGE);
					iterCentralSetting.MoveNext();
					ExportErrorMessage = new CentralSetting(iterCentralSetting);
					iterCentralSetting = iter.Current.Select(XPATH_EXPORT_DISPLAY_ERRORMESSAGEBOX);
					iterCentralSetting.MoveNext();
					ExportDisplayErrorMessageBox = new CentralSetting(iterCentralSetting);
					iterCentralSetting = iter.Current.Select(XPATH_EXPORT_MAX_RETRIES);
					iterCentralSetting.MoveNext();
					ExportMaxRetries = new CentralSetting(iterCentralSetting);
					
					// File template and splitting settings are kept as read, with their values as
					// strings inside CentralSetting.Value.
					iterCentralSetting = iter.Current.Select(XPATH_MARKER_FILE_TEMPLATE);
					iterCentralSetting.MoveNext();
					MarkerFileTemplate = new CentralSetting(iterCentralSetting);
					iterCentralSetting = iter.Current.Select(XPATH_CHANNEL_FILE_TEMPLATE);
					iterCentralSetting.MoveNext();
					ChannelFileTemplate = new CentralSetting(iterCentralSetting);
					iterCentralSetting = iter.Current.Select(XPATH_ARCHIVE_FILE_TEMPLATE);
					iterCentralSetting.MoveNext();
					ArchiveFileTemplate = new CentralSetting(iterCentralSetting);
					iterCentralSetting = iter.Current.Select(XPATH_OVERLAP_WHEN_SPLITTING);
					iterCentralSetting.MoveNext();
					OverlapWhenSplitting = new CentralSetting(iterCentralSetting);
 				}
			}
			catch(Exception)
			{
			}			
		}
	}

	
	

}
