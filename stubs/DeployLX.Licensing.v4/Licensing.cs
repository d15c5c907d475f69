// Stand-in for the DeployLX.Licensing.v4 licensing library (licence objects, limits, request
// info, string resources). It holds no licence and no key: every validation refuses, no serial
// number finds a licence and no registration passes.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace DeployLX.Licensing.v4
{
    /// <summary>How a licence is being written out.</summary>
    public enum LicenseSaveType
    {
        Normal,
        Signing
    }

    /// <summary>Kinds of custom field a registration limit can ask for.</summary>
    public enum CustomFieldType
    {
        String,
        MultilineString,
        Password,
        Boolean,
        Break,
        Custom,
        Hidden
    }

    /// <summary>An extra field the registration form asks the user for.</summary>
    public class CustomRegistrationField
    {
        public CustomRegistrationField()
        {
        }

        public CustomRegistrationField(string name, string displayName, CustomFieldType fieldType)
        {
            Name = name;
            DisplayName = displayName;
            FieldType = fieldType;
        }

        public string Name { get; set; }
        public string DisplayName { get; set; }
        public CustomFieldType FieldType { get; set; }
        /// <summary>Type name of the control used for a Custom field.</summary>
        public string CustomTypeName { get; set; }
    }

    /// <summary>A control a custom registration field is shown with.</summary>
    public interface ICustomFormControl
    {
        void InitializeFields(string prefix, LicenseValuesDictionary values);
        void AddValues(string prefix, LicenseValuesDictionary values);
        bool ValidateField(string field);
    }

    /// <summary>Named string values (registration info); a missing name reads as null.</summary>
    public class LicenseValuesDictionary : Dictionary<string, string>
    {
        public new string this[string name]
        {
            get
            {
                string value;
                return name != null && TryGetValue(name, out value) ? value : null;
            }
            set { base[name] = value; }
        }

        public string ToXmlString()
        {
            StringBuilder sb = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("Values");
                foreach (KeyValuePair<string, string> pair in this)
                {
                    writer.WriteStartElement("Value");
                    writer.WriteAttributeString("name", pair.Key);
                    if (pair.Value != null)
                        writer.WriteString(pair.Value);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            return sb.ToString();
        }

        /// <summary>Replaces the content with the values of a string made by ToXmlString.</summary>
        public void FromXmlString(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            Clear();
            foreach (XmlElement element in doc.DocumentElement.GetElementsByTagName("Value"))
                base[element.GetAttribute("name")] = element.InnerText;
        }
    }

    /// <summary>Names of required fields; names match whatever their case.</summary>
    public class FieldNameCollection : Collection<string>
    {
        public new bool Contains(string name)
        {
            foreach (string item in this)
                if (string.Equals(item, name, StringComparison.OrdinalIgnoreCase))
                    return true;
            return false;
        }
    }

    /// <summary>Custom forms set for the pages of a limit, by page id.</summary>
    public class CustomFormCollection
    {
        private readonly Dictionary<string, string> _forms = new Dictionary<string, string>();

        public string this[string pageId]
        {
            get
            {
                string form;
                return _forms.TryGetValue(pageId ?? "DEFAULT", out form) ? form : null;
            }
            set { _forms[pageId ?? "DEFAULT"] = value; }
        }
    }

    /// <summary>What the product tells the user about itself.</summary>
    public class SupportInfo
    {
        public string Product { get; set; }
    }

    /// <summary>What a validation request carries: the registration info entered so far.</summary>
    public class LicenseValidationRequestInfo
    {
        private readonly LicenseValuesDictionary _registrationInfo = new LicenseValuesDictionary();

        public LicenseValuesDictionary RegistrationInfo
        {
            get { return _registrationInfo; }
        }

        /// <summary>True when no form may be shown during the validation.</summary>
        public bool DontShowForms { get; set; }
    }

    /// <summary>State of one validation: request info and product support info.</summary>
    public class SecureLicenseContext
    {
        private readonly LicenseValidationRequestInfo _requestInfo;
        private readonly SupportInfo _supportInfo = new SupportInfo();

        public SecureLicenseContext()
            : this(new LicenseValidationRequestInfo())
        {
        }

        public SecureLicenseContext(LicenseValidationRequestInfo requestInfo)
        {
            _requestInfo = requestInfo;
        }

        public LicenseValidationRequestInfo RequestInfo
        {
            get { return _requestInfo; }
        }

        public SupportInfo SupportInfo
        {
            get { return _supportInfo; }
        }
    }

    /// <summary>How serial numbers of a licence are written.</summary>
    public class SerialNumberInfo
    {
        private string _characterSet = "0123456789ABCDEFGHJKLMNPQRSTUVWXYZ";

        /// <summary>Characters a serial number may hold.</summary>
        public string CharacterSet
        {
            get { return _characterSet; }
            set { _characterSet = value; }
        }
    }

    /// <summary>A licence. The stand-in never issues one from a serial number or a validation.</summary>
    public class SecureLicense
    {
        private readonly SerialNumberInfo _serialNumberInfo = new SerialNumberInfo();
        private readonly LicenseValuesDictionary _values = new LicenseValuesDictionary();
        private readonly LicenseValuesDictionary _registrationInfo = new LicenseValuesDictionary();

        public SerialNumberInfo SerialNumberInfo
        {
            get { return _serialNumberInfo; }
        }

        public string SerialNumber { get; set; }

        /// <summary>Values the licence carries (e.g. its edition).</summary>
        public LicenseValuesDictionary Values
        {
            get { return _values; }
        }

        /// <summary>Registration info the licence was registered with.</summary>
        public LicenseValuesDictionary RegistrationInfo
        {
            get { return _registrationInfo; }
        }

        /// <summary>Expiry date, or DateTime.MaxValue when the licence does not expire.</summary>
        public DateTime Expires { get; set; } = DateTime.MaxValue;
    }

    /// <summary>Base of every licence limit.</summary>
    public abstract class Limit
    {
        // Persistent data of every limit in this process, by limit id and key.
        private static readonly Dictionary<string, object> _persistentData = new Dictionary<string, object>();

        private string _limitId = Guid.NewGuid().ToString("N");

        /// <summary>Id under which the limit keeps its persistent data.</summary>
        public string LimitId
        {
            get { return _limitId; }
            set { _limitId = value; }
        }

        /// <summary>The licence the limit belongs to.</summary>
        public SecureLicense License { get; set; }

        public virtual string Name
        {
            get { return GetType().Name; }
        }

        public virtual string Description
        {
            get { return Name; }
        }

        /// <summary>Panel shown for the given page; pageId null is the default page.</summary>
        public SuperFormPanel GetPanel(string pageId, SecureLicenseContext context)
        {
            return CreatePanel(pageId, context);
        }

        /// <summary>The base limit has no panel of its own.</summary>
        protected virtual SuperFormPanel CreatePanel(string pageId, SecureLicenseContext context)
        {
            return null;
        }

        protected virtual bool WriteToXml(XmlWriter writer, LicenseSaveType signing)
        {
            writer.WriteAttributeString("name", Name);
            return true;
        }

        /// <summary>Keeps a value for this limit; null removes it.</summary>
        protected void SetPersistentData(string key, object value)
        {
            lock (_persistentData)
            {
                if (value == null)
                    _persistentData.Remove(_limitId + "/" + key);
                else
                    _persistentData[_limitId + "/" + key] = value;
            }
        }

        protected object GetPersistentData(string key)
        {
            lock (_persistentData)
            {
                object value;
                return _persistentData.TryGetValue(_limitId + "/" + key, out value) ? value : null;
            }
        }
    }

    /// <summary>Limit that asks the user to register (personal info, serial number).</summary>
    public class RegistrationLimit : Limit
    {
        private readonly FieldNameCollection _requiredFields = new FieldNameCollection();
        private readonly Collection<CustomRegistrationField> _customFields = new Collection<CustomRegistrationField>();
        private readonly CustomFormCollection _customForms = new CustomFormCollection();

        public FieldNameCollection RequiredFields
        {
            get { return _requiredFields; }
        }

        public Collection<CustomRegistrationField> CustomFields
        {
            get { return _customFields; }
        }

        public CustomFormCollection CustomForms
        {
            get { return _customForms; }
        }

        /// <summary>Resource (file or manifest resource) of the logo shown beside the form.</summary>
        public string LogoResource { get; set; }

        /// <summary>Mask the serial number box shows.</summary>
        public string SerialNumberMask { get; set; }

        public override string Description
        {
            get { return "Requires the user to register."; }
        }

        /// <summary>
        /// Licence that the serial number unlocks. No licence is installed here, so no serial
        /// number finds one.
        /// </summary>
        public SecureLicense FindTargetLicense(SecureLicenseContext context, string serialNumber)
        {
            return null;
        }

        /// <summary>Registers with the given info; refused, as no serial number finds a licence.</summary>
        public bool Register(SecureLicenseContext context, bool silent, LicenseValuesDictionary registrationInfo)
        {
            return FindTargetLicense(context, registrationInfo["serialNumber"]) != null;
        }
    }

    /// <summary>Raised when no valid licence is found.</summary>
    public class NoLicenseException : Exception
    {
        public NoLicenseException(string message)
            : base(message)
        {
        }
    }

    /// <summary>Licensing error whose message comes from the string resources.</summary>
    public class SecureLicenseException : Exception
    {
        public SecureLicenseException(string key, params object[] args)
            : base(StaticResources.Library.GetString(key, true, args))
        {
        }
    }

    /// <summary>Validates licences. No licence is installed here, so every validation refuses.</summary>
    public static class SecureLicenseManager
    {
        public static SecureLicense Validate(object instance, Type type, LicenseValidationRequestInfo requestInfo)
        {
            throw new NoLicenseException(StaticResources.Library.GetString("E_NoLicense", true, type == null ? "" : type.FullName));
        }
    }

    /// <summary>Profile of this machine; its hash identifies the machine to a licence server.</summary>
    public class MachineProfile
    {
        private readonly string _hash;

        private MachineProfile(string hash)
        {
            _hash = hash;
        }

        public string Hash
        {
            get { return _hash; }
        }

        public static MachineProfile GetDefaultProfile()
        {
            string identity = Environment.MachineName + "|" + Environment.ProcessorCount + "|"
                + Environment.OSVersion.Platform + "|" + Environment.Is64BitOperatingSystem;
            byte[] digest;
            using (SHA1 sha = SHA1.Create())
                digest = sha.ComputeHash(Encoding.UTF8.GetBytes(identity));
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < 10; i++)
            {
                if (i > 0 && i % 2 == 0)
                    sb.Append('-');
                sb.Append(digest[i].ToString("X2"));
            }
            return new MachineProfile(sb.ToString());
        }
    }

    /// <summary>Finds types by name.</summary>
    public static class TypeHelper
    {
        public static Type FindType(string typeName, bool throwOnError)
        {
            Type type = Type.GetType(typeName, false);
            if (type == null)
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    type = assembly.GetType(typeName, false);
                    if (type != null)
                        break;
                }
            }
            if (type == null && throwOnError)
                throw new TypeLoadException(typeName);
            return type;
        }
    }

    /// <summary>Argument checks.</summary>
    public static class Check
    {
        public static void NotNull(object value, string name)
        {
            if (value == null)
                throw new ArgumentNullException(name);
        }
    }

    /// <summary>
    /// String resources by key (the library's and the product's UI_CUSTOM_ strings), read from
    /// the resource set named by the base name.
    /// </summary>
    public class StaticResources
    {
        internal static readonly StaticResources Library = new StaticResources("DeployLX.Licensing.v4");

        private readonly ResourceManager _manager;

        public StaticResources(string baseName)
        {
            _manager = new ResourceManager(baseName, typeof(StaticResources).Assembly);
        }

        /// <summary>
        /// The string for name, formatted with args when there are any; when name is no key,
        /// name itself (or null when returnNameIfMissing is false).
        /// </summary>
        public string GetString(string name, bool returnNameIfMissing, params object[] args)
        {
            if (name == null)
                return null;
            string value = null;
            try
            {
                value = _manager.GetString(name, CultureInfo.CurrentUICulture);
            }
            catch (MissingManifestResourceException)
            {
            }
            if (value == null)
                return returnNameIfMissing ? name : null;
            return args != null && args.Length > 0 ? string.Format(value, args) : value;
        }

        /// <summary>Replaces the Text of the object (a control, or anything with a Text property) by its string.</summary>
        public void LocalizeObject(object root, bool returnNameIfMissing, bool includeChildren, params object[] args)
        {
            Control control = root as Control;
            if (control != null)
            {
                LocalizeControl(control, returnNameIfMissing, includeChildren, args);
                return;
            }
            PropertyInfo text = root == null ? null : root.GetType().GetProperty("Text", typeof(string));
            if (text != null && text.CanRead && text.CanWrite)
                text.SetValue(root, GetString((string)text.GetValue(root, null), returnNameIfMissing, args), null);
        }

        public void LocalizeControl(Control root, bool returnNameIfMissing, bool includeChildren, params object[] args)
        {
            root.Text = GetString(root.Text, returnNameIfMissing, args);
            if (includeChildren)
                foreach (Control child in root.Controls)
                    LocalizeControl(child, returnNameIfMissing, true, args);
        }
    }
}
