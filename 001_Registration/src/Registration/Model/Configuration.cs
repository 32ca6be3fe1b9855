/*
 * Reads one product's activation settings from an XML file and later stores the activation key
 * where those settings say. Load scans the whole file, takes values only after the Product element
 * whose Id matches Parametrs.ProductID, and passes the collected countries to SmsInfo and the test
 * flag to Parametrs. SetRegistration needs Load to have filled RegPath or FilePath first; it
 * writes the key to the registry, to a file under the program folder, or to both. Each step is
 * recorded through Loger, and a failed load sends the log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Microsoft.Win32;
using Registration.Presenter;

namespace Registration.Model
{
    /// <summary>
    /// Holds the settings of one product; values stay empty, with Id at -1, until Load finds the
    /// matching product.
    /// </summary>
    class Configuration
    {
        private Int32 _Id=-1;
        private String _Secret = "";
        private String _WebSite = "";
        private String _Support = "";
        private String _Name="";
        private Boolean _Enabled;
        private Boolean _TestMode;
        private Boolean _hasSubscrable;
        private String _ShortDescription = "";
        private String _RegPath = "";
        private String _FilePath = "";

        public int Id { get { return _Id; } set { _Id = value; } }
        public String Secret { get { return _Secret; } set { _Secret = value; } }
        public String WebSite { get { return _WebSite; } set { _WebSite = value; } }
        public String Support { get { return _Support; } set { _Support = value; } }
        public String Name { get { return _Name; } set { _Name = value; } }
        public Boolean Enabled { get { return _Enabled; } set { _Enabled = value; } }
        public Boolean TestMode { get { return _TestMode; } set { _TestMode = value; } }
        /// <summary>
        /// Always true for the Ids 1173, 1175 and 1176, whatever was set; for any other Id the
        /// stored flag is returned.
        /// </summary>
        public Boolean HasSubscrable { get { if (Id == 1173 || Id == 1175 || Id == 1176) return true; return _hasSubscrable; } set { _hasSubscrable = value; } }
        public String ShortDescription { get { return _ShortDescription; } set { _ShortDescription = value; } }
        public String RegPath { get { return _RegPath; } set { _RegPath = value; } }
        public String FilePath { get { return _FilePath; } set { _FilePath = value; } }

        /// <summary>
        /// Filled by Load and then assigned to SmsInfo.Countries, which afterwards refers to this
        /// same list object.
        /// </summary>
        private List<Country> Countries = new List<Country>();

        /// <summary>
        /// True when at least one place to store the key is configured; neither Load nor
        /// SetRegistration succeeds without it.
        /// </summary>
        public Boolean IsSetOutput() { return (!String.IsNullOrEmpty(_RegPath) || !String.IsNullOrEmpty(_FilePath)); }
        /// <summary>
        /// Returns false and writes nothing for an empty key or when no output is set; otherwise
        /// writes to every configured target and returns true. Exceptions from the registry or file
        /// write are not caught here.
        /// </summary>
        public Boolean SetRegistration(String Key)
        {
            Loger.WriteToLog("SetRegistration");
            if (String.IsNullOrEmpty(Key)) return false;
            if (!IsSetOutput()) return false;

            if (!String.IsNullOrEmpty(RegPath))
            {
                // RegPath holds the key path and the value name in one string: for
                // HKEY_CURRENT_USER\Software\App\Key the path is HKEY_CURRENT_USER\Software\App
                // and the name is Key, so it must begin with a root key name that
                // Registry.SetValue accepts.
                String path = System.IO.Path.GetDirectoryName(RegPath);
                String name = System.IO.Path.GetFileName(RegPath);

                Registry.SetValue(path, name, Key);
            }

            if (!String.IsNullOrEmpty(FilePath))
            {
                String progPath = Parametrs.PathToProgram;
                // FilePath is relative to the program folder; FileMode.Create replaces any earlier
                // key file, and the key is written without a line break.
                String fullpath = progPath +"\\"+ FilePath;

                FileStream fs = new FileStream(fullpath, FileMode.Create);
                StreamWriter sw = new StreamWriter(fs);
                sw.Write(Key);
                sw.Flush();
                sw.Close();
                fs.Close();
            }
            return true;
        }

        /// <summary>
        /// Returns true only when the matching product was found and has an output target; a
        /// missing file, no match or any exception returns false, the last after the log is sent.
        /// </summary>
        public Boolean Load(String fileName)
        {
            try
            {
                Loger.WriteToLog("Configuration.Load(" + fileName + ")");
                if (!File.Exists(fileName)) { Loger.WriteToLog("Configuration.Load(): FileNotExists"); return false; }

                Country country=null;
                // Clearing first makes a repeated Load start from an empty country list.
                Countries.Clear();
                StreamReader sr = new StreamReader(fileName);

                XmlReader reader =XmlReader.Create(sr);
                reader.MoveToElement();
                
                Boolean finded=false;
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch (reader.Name)
                        {
                            case "Product":
                                {
                                    // Each Product element resets the flag, so only elements
                                    // between the matching Product and the next Product are taken.
                                    // A missing or non-numeric Id throws and ends in the catch
                                    // block.
                                    finded = (Int32.Parse(reader.GetAttribute("Id")) == Parametrs.ProductID);
                                    if (finded)
                                    {
                                        Id = Parametrs.ProductID;

                                        Enabled = (reader.GetAttribute("Enabled") == "1");
                                        TestMode = (reader.GetAttribute("TestMode") == "1");
                                        Name = reader.GetAttribute("Name");
                                        Secret = reader.GetAttribute("Secret");
                                    }
                                }
                                break;
                            case "ShortDescription":
                                if (finded)
                                {
                                    // Reads forward to the first node that carries a value,
                                    // normally the element's text, and takes that as the setting.
                                    do reader.Read(); while (!reader.HasValue);
                                    ShortDescription = reader.Value;
                                }
                                break;
                            case "KeyRegistryPath":
                                if (finded)
                                {
                                    do reader.Read(); while (!reader.HasValue);
                                    RegPath = reader.Value;
                                }
                                break;
                            case "WebsiteURL":
                                if (finded)
                                {
                                    do reader.Read(); while (!reader.HasValue);
                                    WebSite = reader.Value;
                                }
                                break;
                            case "SupportEmail":
                                if (finded)
                                {
                                    do reader.Read(); while (!reader.HasValue);
                                    Support = reader.Value;
                                }
                                break;
                            case "KeyFileName":
                                if (finded)
                                {
                                    do reader.Read(); while (!reader.HasValue);
                                    FilePath = reader.Value;
                                }
                                break;
                            case "Country":
                                if (finded)
                                {
                                    // A country is added only when the next Country element starts
                                    // or after the loop, because all its data comes from
                                    // attributes. An entry the list already counts as equal is
                                    // removed first, so the newest one ends up last.
                                    if (country != null)
                                    {
                                        if (Countries.Contains(country))
                                            Countries.Remove(country);
                                        Countries.Add(country);
                                    }

                                    country = new Country();
                                    country.FrendlyName = reader.GetAttribute("Name");
                                    country.Price = reader.GetAttribute("Price");
                                    // Shortcodes is a comma list, so "1111,2222" gives two
                                    // numbers; a missing attribute throws, and the load fails in
                                    // the catch block.
                                    country.Numbers = reader.GetAttribute("Shortcodes").Split(',');
                                    country.SmsBody = reader.GetAttribute("Prefix");
                                    country.Terms = reader.GetAttribute("Terms");
                                }
                                break;
                        }
                    }
                }

                if (finded)
                {
                    // Adds the last country, which no following Country element flushed.
                    if (country != null)
                    {
                        if (Countries.Contains(country))
                            Countries.Remove(country);
                        Countries.Add(country);
                    }

                    // Sets the static SmsInfo and Parametrs values before the output check, so
                    // they are set even when Load then returns false.
                    SmsInfo.Countries = Countries;
                    Parametrs.TestMode = TestMode;

                    if (!IsSetOutput()) { Loger.WriteToLog("Configuration.Load(): OutputNotSet"); return false; }
                    Loger.WriteToLog("Configuration.Load(): Done");
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                // Logging the error and calling SendLog ends the current log session at once,
                // uploading it or storing it in the log file.
                Loger.WriteToLog("LoadError");
                Loger.WriteToLog(e);
                Loger.SendLog();
                return false;
            }
        }
    }
}
