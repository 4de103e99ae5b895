/*
 * Loads one branding model per process in the static constructor and answers name lookups from it.
 * When Branding.xml exists in the application base directory, its text is decrypted with
 * Encryption.DecryptString and deserialized, and ExternalFileMode becomes true; otherwise the
 * model comes from an embedded manifest resource. Every public lookup calls AssertModel first, so
 * if neither source produced a model, each call throws. Lookups ignore case, take the first match,
 * and each kind has its own fallback when nothing matches.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace Shared
{
    /// <summary>
    /// One named entry of the Strings list: Name comes from the element's Name attribute and Value
    /// from its text, so &lt;String Name="Title"&gt;Hello&lt;/String&gt; gives Name "Title" and
    /// Value "Hello".
    /// </summary>
    [Serializable()]
    [DebuggerStepThrough()]
    [XmlType(AnonymousType = true)]
    public class BrandingString
    {
        [XmlAttribute()]
        public string Name { get; set; }

        [XmlText()]
        public string Value { get; set; }
    }

    [Serializable()]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType(AnonymousType = true)]
    public class BrandingImage
    {
        [XmlAttribute()]
        public string Name { get; set; }

        [XmlText()]
        public string Value { get; set; }
    }

    [Serializable()]
    [DebuggerStepThrough()]
    [XmlType(AnonymousType = true)]
    public class BrandingItem
    {
        [XmlAttribute()]
        public string Name { get; set; }

        [XmlText()]
        public string Value { get; set; }
    }

    public static class BrandingResourceResolver
    {
        private const string BrandingFileName = @"Branding.xml";
        private static readonly BrandingXmlModel _model;
        /// <summary>
        /// Public and writable; the static constructor sets it to true only when the external file
        /// was read.
        /// </summary>
        public static bool ExternalFileMode = false;

        /// <summary>
        /// Runs once, before the first member is used; an exception while reading, decrypting or
        /// deserializing reaches that first caller as a TypeInitializationException, and the type
        /// stays unusable for the rest of the process.
        /// </summary>
        static BrandingResourceResolver()
        {
            BrandingXmlModel modelFromFile = null;

            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + BrandingFileName))
            {
                // The file must hold Base64 text produced by Encryption.EncryptString with the
                // same Key and IV; the decrypted text is the Branding XML.
                modelFromFile = DeserializeFromXmlString<BrandingXmlModel>(Encryption.DecryptString(File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + BrandingFileName)));
                ExternalFileMode = true;
            }
            else
            {
                // If no resource has this name the stream is null, the model stays null, and every
                // later lookup throws from AssertModel.
                using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("UI.Desktop.Branding.Vendor.xml"))
                    if (stream != null)
                    {
                        var serializer = new XmlSerializer(typeof(BrandingXmlModel));

                        // DTDs are rejected and no XmlResolver is set, so the reader loads no
                        // external entities; DeserializeFromXmlString uses the same settings for
                        // the external file.
                        using (var xmlReader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                            modelFromFile = (BrandingXmlModel)serializer.Deserialize(xmlReader);
                    }
            }

            _model = modelFromFile;
        }

        private static T DeserializeFromXmlString<T>(string xmlString)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (TextReader reader = new StringReader(xmlString))
            using (var xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                return (T)serializer.Deserialize(xmlReader);
            }
        }

        public static bool CheckProduct(string productId)
        {
            AssertModel();
            // A missing or empty Products list allows every product; otherwise the match ignores
            // case, so with Products {"AB1"} both "ab1" and "AB1" return true and "CD2" returns
            // false.
            return _model.Products == null || _model.Products.Length == 0 || _model.Products.Contains(productId, StringComparer.OrdinalIgnoreCase);
        }

        public static bool CheckFeature(string feature)
        {
            AssertModel();
            return _model.Features == null || _model.Features.Length == 0 || _model.Features.Contains(feature, StringComparer.OrdinalIgnoreCase);
        }

        public static string GetString(string id)
        {
            AssertModel();
            var resource = _model.Strings?.FirstOrDefault(s => string.Equals(s.Name, id, StringComparison.OrdinalIgnoreCase));
            if (resource == null)
            {
                // No Strings list or no matching name gives a placeholder built from the id, e.g.
                // "Title" returns "Resource String <Title>".
                return string.Format("Resource String <{0}>", id);
            }
            return resource.Value;
        }

        public static string GetImageResourceId(string id)
        {
            AssertModel();
            var resource = _model.Images?.FirstOrDefault(s => string.Equals(s.Name, id, StringComparison.OrdinalIgnoreCase));
            if (resource == null)
            {
                // Without a mapping the id itself comes back, so branding only overrides ids it
                // lists.
                return id;
            }
            return resource.Value;
        }

        public static string GetThemeProperty(string id)
        {
            AssertModel();
            var resource = _model.Theme?.FirstOrDefault(s => string.Equals(s.Name, id, StringComparison.OrdinalIgnoreCase));
            if (resource == null)
            {
                return string.Empty;
            }
            return resource.Value;
        }
        public static int GetOemIdProperty(string id)
        {
            AssertModel();
            var resource = _model.OemId?.FirstOrDefault(s => string.Equals(s.Name, id, StringComparison.OrdinalIgnoreCase));
            if (resource != null)
            {
                // Int32Converter parses the text as an integer and throws on text that is not a
                // number. A missing entry returns 0, which callers cannot tell apart from an entry
                // whose value is 0.
                var val = new System.ComponentModel.Int32Converter().ConvertFromString(resource.Value);
                if (val != null)
                    return (int)val;

            }
            return 0;
        }

        private static void AssertModel()
        {
            if (_model == null)
            {
                // Raised when neither the external file nor the embedded resource supplied a
                // model.
                throw new Exception("Model is not initialized");
            }
        }
    }
}
