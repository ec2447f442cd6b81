/*
 * Loads languages\<name in lower case>.lng into a table of key-to-text entries, and text(key)
 * looks them up, returning the key itself when no entry exists. Blank lines and lines starting
 * with # are skipped. A line that doesn't parse shows a message and loading goes on, but an
 * exception stops loading at that line.
 */
using System;
using System.Collections;
using System.IO;

namespace lannobex
{
    public class Languages: IDisposable
    {
        private Hashtable lng;

        public Languages(string language)
        {
            string lang_path = "languages\\" + language.ToLower() + ".lng";
            this.lng = new Hashtable();
            this.loadLanguage(lang_path);
        }

        public void loadLanguage(string lan)
        {
            int line_counter = 0;
            StreamReader file = null;
            try
            {
                string line;
                file = new StreamReader(lan);
                line = file.ReadLine();
                line_counter = 1;

                while (line != null)
                {
                    if (!parseText(line))
                    {
                        System.Windows.Forms.MessageBox.Show("Error at language file '" + lan + "' on line " + line_counter + "!", "Warnig");
                    }
                    line = file.ReadLine();
                    line_counter++; // line counter
                }
            }
            catch (DirectoryNotFoundException)
            {
                System.Windows.Forms.MessageBox.Show("DIRECTORY with language definition not found!", "Warning");
            }
            catch (FileNotFoundException)
            {
                System.Windows.Forms.MessageBox.Show("FILE with language definition not found!", "Warning");
            }
            catch (Exception)
            {
                // Reached when parseText throws, either on a duplicate key from Hashtable.Add or
                // on a split that isn't four parts. The entry from that line has already been
                // added, and the lines after it are not read.
                System.Windows.Forms.MessageBox.Show("FILE with language definition may be corrupted at " + Convert.ToString(line_counter) + " line!", "Warning");
            }
            finally
            {
                if (file != null)
                {
                    file.Close();
                }
            }
        }

        private bool parseText(String s)
        {
            // Lines take the form key='text'. Splitting on '=' and on the quote gives key, empty,
            // text, empty. Where the line has =' and a closing quote, it is cut there and at its last
            // quote instead, so the text may hold '=' and quotes.
            string[] parts = s.Split("='".ToCharArray());
            int open = s.IndexOf("='"), close = s.LastIndexOf('\'');
            if (open >= 0 && close > open + 1)
            {
                parts = new string[] { s.Substring(0, open), "", s.Substring(open + 2, close - open - 2), s.Substring(close + 1) };
            }
            if(s.Length==0)
            {
                return true;
            }
            if (s[0] == '#')
            {
                return true;
            }


            // Example: title='Hello' splits into "title", "", "Hello", "" and stores Hello under
            // title.
            if ((parts.Length > 2) && (parts[0] != "") && (parts[2] != ""))
            {
                if (parts[2].Contains("\\n"))
                {
                    parts[2] = parts[2].Replace("\\n", Environment.NewLine);
                }
                lng.Add(parts[0].ToString(), parts[2].ToString());

                if (parts.Length != 4)
                {
                    throw new Exception();
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        public string text(string key)
        {
            if (lng.Contains(key))
            {
                // A '~' becomes a space and a line break on each lookup; a literal \n was already
                // turned into a line break when loading.
                return lng[key].ToString().Replace("~", " " + Environment.NewLine);
            }
            return key;
        }
        protected virtual void Dispose(bool disposing)
        {
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
