/*
 * In-memory INI store for the account settings. Sections, each holding named keys, are matched
 * case-insensitively, loaded from a text file and written back to it. The shared Instance loads
 * Acc.ini after changing the process's current directory to the application base directory, so
 * every relative path here resolves there. Callers change values and call RequestSave; a saver
 * thread checks every 30 seconds and writes when changes are pending, and Close writes at once.
 * Every save first copies the previous file to a .bak and can keep timestamped copies in a backup
 * folder. Loading a file that fails validation first tries to restore the newest backup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

#pragma warning disable CS8618 // Das Non-Nullable-Feld muss einen Wert ungleich NULL enthalten. Erwägen Sie die Verwendung des Erforderlichen-Modifizierers oder die Deklaration als NULL-fähig.
#nullable disable
#pragma warning disable CA2211 // Nicht konstante Felder dürfen nicht sichtbar sein.

namespace TorleLix.Common
{
    // And of course a complete reinvention of the wheel
    public class IniFile
    {
        /// <summary>
        /// Relative name, so it resolves against the base directory set in the constructor.
        /// </summary>
        public const string GlobalFileTitle = "Acc.ini";

        /// <summary>
        /// isSpecialBlock compares against these case-sensitively, so "gui" does not match. The v3
        /// name is lower-cased before comparing.
        /// </summary>
        private static readonly string[] SPECIAL_BLOCKS = ["GUI", "COMMON", "SERVER"];
        private static readonly string SPECIAL_BLOCKv3 = "init";

        public event EventHandler OnReload;

        public event EventHandler OnSave;

        /// <summary>
        /// Set by RequestSave and cleared by Save before it reads the sections. The saver thread
        /// polls it.
        /// </summary>
        public bool HasPendingChanges { get; protected set; }

        /// <summary>
        /// A foreground thread, so it keeps running until Close cancels _waitObject.
        /// </summary>
        private readonly Thread _saver;

        /// <summary>
        /// Used only as a cancellable wait handle for the saver's 30-second loop.
        /// </summary>
        private readonly CancellationTokenSource _waitObject;

        /// <summary>
        /// Makes Save calls from the saver thread and from callers run one at a time, and keeps
        /// SetKeyValue and RemoveSection from changing the sections while Save reads them.
        /// </summary>
        private readonly Lock saveLock = new();

        private static readonly Lazy<IniFile> instance = new(() => new(true));

        public static IniFile Instance => instance.Value;

        /// <summary>
        /// Keyed case-insensitively. Load and SetKeyValue store section names in upper case.
        /// </summary>
        public Dictionary<string, IniSection> _sections { get; set; }

        public string FileName { get; protected set; }

        /// <summary>
        /// True when there are no sections or only COMMON. backUp uses it to skip timestamped
        /// copies of a file with no account data.
        /// </summary>
        public bool Empty
        {
            get
            {
                if (this.Sections.Count == 0 || (this.Sections.Count == 1 && this.Sections[0].Name == "COMMON"))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Returns a new, sorted list on every call, so Save writes sections in alphabetical order.
        /// </summary>
        public List<IniSection> Sections => this._sections.Values.OrderBy(s => s.Name).ToList();

        public IniFile(bool load = true)
        {
            this._sections = new Dictionary<string, IniSection>(StringComparer.InvariantCultureIgnoreCase);
            // Changes the current directory for the whole process, not just this instance.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            this._waitObject = new CancellationTokenSource();

            // The saver starts before the first load, but it only writes when HasPendingChanges is
            // set.
            this._saver = new Thread(this.SaveWorker);
            this._saver.Start();

            if (load)
            {
                this.Load(GlobalFileTitle); // it could happen that the program has no rights to write in the file, so load it only if needed
            }
        }

        /// <summary>
        /// Only sets the flag. The write happens on the saver thread within about 30 seconds, or in
        /// Close.
        /// </summary>
        public void RequestSave()
        {
            this.HasPendingChanges = true;
        }

        public void Save(string fileName)
        {
            // FileName is updated first, so later background saves go to the new path.
            this.FileName = fileName;

            using var lck = this.saveLock.EnterScope();
            // Cleared before the sections are read, so a save requested meanwhile is not lost.
            this.HasPendingChanges = false;

            // Each section is written as "[NAME]" followed by its keys. A key whose value is empty
            // is written as its bare name. A null value takes the other branch and is written as
            // "NAME=".
            var writer = new System.Text.StringBuilder();
            foreach (var sec in this.Sections)
            {
                writer.AppendLine($"[{sec.Name}]");
                foreach (var key in sec.Keys)
                {
                    if (key.Value != string.Empty)
                    {
                        writer.AppendLine($"{key.Name}={key.Value}");
                    }
                    else
                    {
                        writer.AppendLine($"{key.Name}");
                    }
                }
            }

            // The backup runs before the overwrite, so the .bak copy holds the previous contents.
            // BACKUP_INI=0 limits the backup to that .bak copy.
            this.backUp(this.GetKeyValue("COMMON", "BACKUP_INI") == "0");
            File.WriteAllText(this.FileName, writer.ToString());

            this.InvokeOnSave();
        }

        ~IniFile()
        {
            this.Close();
        }

        /// <summary>
        /// Stops the saver loop and writes any pending changes synchronously on the calling thread.
        /// </summary>
        public void Close()
        {
            this._waitObject.Cancel();

            if (this.HasPendingChanges)
            {
                this.Save(this.FileName);
            }
        }

        /// <summary>
        /// A file counts as valid when it exists and contains no control characters other than
        /// whitespace. Tab, CR and LF are allowed, a file containing a NUL character fails, and an
        /// empty file passes.
        /// </summary>
        protected bool Validate(string fileName)
        {
            if (File.Exists(fileName))
            {
                return !File.ReadAllText(fileName).Where(c => char.IsControl(c) && !char.IsWhiteSpace(c)).Any();
            }

            return false;
        }

        /// <summary>
        /// Runs only when a backup folder exists. It makes up to five attempts. Each attempt picks
        /// the newest candidate; if that candidate passes validationMethod it is copied over the
        /// target, otherwise it is deleted so the next attempt gets the next-newest one. When there
        /// is no candidate at all, the attempts do nothing and the method returns false.
        /// </summary>
        public bool RestoreBackup(string targetFileName, Func<string, bool> validationMethod)
        {
            if (Directory.Exists("backup"))
            {
                for (int i = 0; i < 5; i++)
                {
                    // "backup/.." resolves to the current directory, where backUp writes its
                    // .ini.bak copies. The target's own one is tried before the timestamped copies.
                    var mostRecentBackup = Directory.EnumerateFiles(Path.GetFullPath(Path.Combine("backup", "..")), Path.GetFileName(targetFileName) + ".bak")
                        .OrderByDescending(f => new FileInfo(f).LastWriteTimeUtc).FirstOrDefault();
                    if (mostRecentBackup == null)
                    {
                        mostRecentBackup = Directory.EnumerateFiles("backup", "*.ini")
                            .OrderByDescending(f => new FileInfo(f).LastWriteTimeUtc).FirstOrDefault();
                    }

                    if (!string.IsNullOrEmpty(mostRecentBackup))
                    {
                        if (validationMethod.Invoke(mostRecentBackup))
                        {
                            File.Copy(mostRecentBackup, targetFileName, true);
                            return true;
                        }
                        else
                        {
                            File.Delete(mostRecentBackup);
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The result of the restore is ignored. If the file is still missing afterwards, an empty
        /// one is created below.
        /// </summary>
        public void Load(string fileName, bool merge)
        {
            if (!this.Validate(fileName))
            {
                this.RestoreBackup(fileName, this.Validate);
            }

            // With merge, existing sections stay. Keys that are also in the file take the file's
            // value, because AddKey returns the existing key.
            if (!merge)
            {
                this.RemoveAllSections();
            }

            bool forceSave = false;

            if (!File.Exists(fileName))
            {
                try
                {
                    File.Create(fileName).Close();
                }
                catch (UnauthorizedAccessException)
                {
                    // Fallback when the base directory is not writable. FileName then points into
                    // the application data folder, whose file is kept once it exists.
                    fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "torlelix.de", GlobalFileTitle);
                    Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                    if (!File.Exists(fileName))
                    {
                        File.Create(fileName).Close();
                    }
                }

                forceSave = true; // Needed to save the correct path in the filename since we do this at the beginning of load
            }

            this.FileName = fileName;

            IniSection section = null;
            var reader = new StreamReader(fileName);

            var regexComment = new System.Text.RegularExpressions.Regex(@"^([\s]*#.*)", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            // A section line is "[name]" with optional spaces inside and around it; the captured
            // name has those spaces trimmed.
            var regexSection = new System.Text.RegularExpressions.Regex(@"^[\s]*\[[\s]*([^\[\s].*[^\s\]]?)[\s]*\][\s]*$", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            // Matches any line containing '='. For "  Foo Bar = 1" the whole line is split at the
            // first '=', the name is upper-cased and trimmed by AddKey to "FOO BAR", and the value
            // keeps its leading space: " 1".
            var regexKey = new System.Text.RegularExpressions.Regex(@"([^=\s]*)[^=]*=(.*)", System.Text.RegularExpressions.RegexOptions.Singleline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            while (!reader.EndOfStream)
            {
                System.Text.RegularExpressions.Match match = null;
                string line = reader.ReadLine();


                if (regexSection.Match(line).Success)
                {
                    match = regexSection.Match(line);

                    // Section names are upper-cased. A repeated header reuses the existing
                    // section, so their keys merge.
                    section = this.AddSection(match.Groups[1].Value.ToUpper());
                    continue;
                }
                else if (line == string.Empty || regexComment.Match(line).Success || section == null)
                {
                    continue;
                }
                else if (regexKey.Match(line).Success)
                {
                    match = regexKey.Match(line);
                    var parts = match.Groups[0].Value.Split('=', 2);
                    section.AddKey(parts[0].ToUpper()).Value = parts[1];
                }
                else // a key without a value (sometimes used by reading macros)
                {
                    // These keys have a null Value, so HasKey reports false for them while
                    // GetKeyValue returns "". A line of only spaces reaches this branch as well,
                    // but AddKey ignores its blank name.
                    section.AddKey(line.ToUpper());
                }
            }

            reader.Close();

            if (forceSave)// Needed to save the correct path in the filename since we do this at the beginning of load
            {
                this.Save(fileName);
            }
        }

        /// <summary>
        /// Replaces every section from FileName, discarding unsaved changes, and only then raises
        /// OnReload.
        /// </summary>
        public void Reload()
        {
            this.Load(this.FileName, false);
            this.InvokeOnReload();
        }

        private void SaveWorker()
        {
            try
            {
                // WaitOne returns true when the token is cancelled, which ends the loop. A
                // 30-second timeout returns false, and the loop then checks for pending changes.
                while (!this._waitObject.IsCancellationRequested && !this._waitObject.Token.WaitHandle.WaitOne(30 * 1000))
                {
                    if (this.HasPendingChanges)
                    {
                        this.Save(this.FileName);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // ignore
            }
        }

        /// <summary>
        /// Always refreshes FileName.bak. When onlyTemp is false, it also makes a timestamped copy
        /// in the backup folder and keeps only the newest BACKUP_INI.TIMES of those copies.
        /// </summary>
        public void backUp(bool onlyTemp)
        {
            string backupFolder = "backup";
            try
            {
                if (!onlyTemp && !Directory.Exists(backupFolder))
                {
                    Directory.CreateDirectory(backupFolder);
                }
            }
            catch (UnauthorizedAccessException)
            {
                backupFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "torlelix.de", "backup");
                if (!onlyTemp && !Directory.Exists(backupFolder))
                {
                    Directory.CreateDirectory(backupFolder);
                }
            }

            try
            {
                if (!File.Exists(this.FileName))
                {
                    return;
                }

                File.Copy(this.FileName, this.FileName + ".bak", true); // Make an a copy to make a fast resort

                // A missing or non-numeric BACKUP_INI.TIMES parses to 0, which turns timestamped
                // copies off.
                int.TryParse(GetKeyValue("COMMON", "BACKUP_INI.TIMES"), out int iniBackUpTimes);

                if (onlyTemp || iniBackUpTimes <= 0 || this.Empty)
                {
                    return;
                }

                // The copy is named "yyyy-MM-dd_HH-mm-ss_" followed by the file's name.
                File.Copy(this.FileName, Path.Combine(backupFolder, DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss_") + Path.GetFileName(this.FileName)), true);

                // Copies are sorted by creation time, oldest first, and the surplus is deleted
                // from the front. For example, TIMES=3 with 5 copies deletes the 2 oldest.
                var oldBackUpIniFiles = Directory.GetFiles(backupFolder, "*" + Path.GetFileName(this.FileName)).OrderBy(p => new FileInfo(p).CreationTime).ToArray();
                if (oldBackUpIniFiles.Count() > iniBackUpTimes)
                {
                    for (int i = 0; i < oldBackUpIniFiles.Count() - iniBackUpTimes; i++)
                    {
                        File.Delete(oldBackUpIniFiles[i]);
                    }
                }
            }
            catch (Exception)
            {
                // Might fail every now and then, no need to worry
            }
        }

        /// <summary>
        /// Keeps the current file as FileName.bak, or, when that exists, as the first free
        /// FileName.bak.0 to .bak.9; if all ten exist, no extra copy is made. It then loads the
        /// imported file in place of all sections and saves the result as Acc.ini.
        /// </summary>
        public void importIni(string filename)
        {
            if (!File.Exists(this.FileName + ".bak"))
            {
                File.Copy(this.FileName, this.FileName + ".bak");
            }
            else
            {
                for (int i = 0; i < 10; i++)
                {
                    if (!File.Exists(this.FileName + $".bak.{i}"))
                    {
                        File.Copy(this.FileName, this.FileName + $".bak.{i}");
                        break;
                    }
                }
            }

            this.Load(filename);
            // After Load, FileName is the imported file, so this refreshes that file's .bak. Save
            // then retargets FileName to Acc.ini.
            this.backUp(true); // we just want to change the INI file and move it
            this.Save(GlobalFileTitle);
        }

        public void Load(string filename)
        {
            this.Load(filename, false);
        }

        public void ImportBlockFromFile(string filename, string blockname)
        {
            // The temporary instance loads Acc.ini in its constructor before Load replaces that
            // with the given file. It also starts its own saver thread, which Close ends.
            var imported = new IniFile();
            imported.Load(filename);

            blockname = blockname.ToUpper();
            // The local block is removed even when the other file lacks it. The imported section
            // is cloned into this file, and no save is requested.
            this._sections.Remove(blockname);
            if (imported._sections.ContainsKey(blockname))
            {
                this._sections.Add(blockname, imported._sections[blockname].clone(this));
            }

            imported.Close();
        }

        public static bool isSpecialBlock(string BlockName, bool versionThree = false)
        {
            if (versionThree)
            {
                return SPECIAL_BLOCKv3.Equals(BlockName.ToLower());
            }

            return SPECIAL_BLOCKS.Contains(BlockName);
        }

        /// <summary>
        /// Returns the existing section for a name that differs only in case, so the name it was
        /// first added with is kept.
        /// </summary>
        public IniSection AddSection(string section)
        {
            section = section.Trim();

            if (this._sections.ContainsKey(section))
            {
                return this._sections[section];
            }

            var sect = new IniSection(this, section);
            this._sections[section] = sect;

            return sect;
        }

        /// <summary>
        /// If the source exists, the copy gets cloned keys under the new name, replacing any
        /// section already called that. When such a section exists, the copy keeps that section's
        /// login and tavern values, and LOGINCOUNT, CRYPID, CRYPKEY and SID are blanked. A key
        /// that the existing section lacks gets a null value.
        /// </summary>
        public IniSection CopySection(string section, string newSection)
        {
            section = section.Trim();
            newSection = newSection.Trim();

            if (this._sections.ContainsKey(section))
            {
                var oldSec = this.GetSection(section);
                var newSec = oldSec.clone(this);
                // The name is set directly; the dictionary entry is added under the same name
                // below.
                newSec.Name = newSection;

                if (this._sections.ContainsKey(newSection))
                {
                    var knownSection = this.GetSection(newSection);
                    // Temporary, save the new sections login data between crypto accounts
                    newSec.AddKey("USER").Value = knownSection.GetKey("USER")?.Value;
                    newSec.AddKey("PASSWORD").Value = knownSection.GetKey("PASSWORD")?.Value;
                    newSec.AddKey("URL").Value = knownSection.GetKey("URL")?.Value;

                    // we won't to have a character with no SMART TAVERN Averages from the old section or with a loginCount
                    newSec.AddKey("TAVERN.SMART.XP_AVERAGE").Value = knownSection.GetKey("TAVERN.SMART.XP_AVERAGE")?.Value;
                    newSec.AddKey("TAVERN.SMART.GOLD_AVERAGE").Value = knownSection.GetKey("TAVERN.SMART.GOLD_AVERAGE")?.Value;
                    newSec.AddKey("TAVERN.SMART.QUEST_COUNT").Value = knownSection.GetKey("TAVERN.SMART.QUEST_COUNT")?.Value;
                    newSec.AddKey("LOGINCOUNT").Value = "";

                    // we do not want to have a character with old TR crypto keys
                    newSec.AddKey("CRYPID").Value = "";
                    newSec.AddKey("CRYPKEY").Value = "";
                    newSec.AddKey("SID").Value = "";
                }

                this._sections[newSection] = newSec;
                return newSec;
            }
            else
            {
                // With no source, an empty source section and an empty target section are both
                // created. Any existing target is replaced, and the empty target is returned.
                var sourceSection = new IniSection(this, section);
                this._sections[section] = sourceSection;

                var targetSection = new IniSection(this, newSection);
                this._sections[newSection] = targetSection;

                return targetSection;
            }
        }

        public bool RemoveSection(string section)
        {
            section = section.Trim();

            return this.RemoveSection(this.GetSection(section));
        }

        public bool RemoveSection(IniSection section)
        {
            if (section == null)
            {
                return false;
            }

            try
            {
                using var lck = this.saveLock.EnterScope();
                // Dictionary.Remove does not throw for a missing name, so this returns true once
                // the section is non-null.
                this._sections.Remove(section.Name);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool RemoveAllSections()
        {
            this._sections.Clear();

            return this._sections.Count == 0;
        }

        public IniSection GetSection(string section)
        {
            if (!this._sections.TryGetValue(section.Trim(), out var res))
            {
                return null;
            }

            return res;
        }

        public bool HasKey(string section, string key)
        {
            // Valueless keys read from a file count as absent here.
            return this.GetSection(section)?.GetKey(key)?.Value != null;
        }

        public string GetKeyValue(string section, string key)
        {
            return this.GetSection(section)?.GetKey(key)?.Value ?? string.Empty;
        }

        /// <summary>
        /// Section and key names are upper-cased and created when missing. It returns false only
        /// for a blank key name, for which AddKey returns null. It does not request a save.
        /// </summary>
        public bool SetKeyValue(string section, string key, string value)
        {
            using var lck = this.saveLock.EnterScope();
            var sec = this.AddSection(section.ToUpper());
            if (sec == null)
            {
                return false;
            }

            var k = sec.AddKey(key.ToUpper());
            if (k == null)
            {
                return false;
            }

            k.Value = value;

            return true;
        }

        public bool RenameSection(string section, string newSection)
        {
            // Returns false when the section is missing, the new name is blank or another section
            // already has that name.
            return this.GetSection(section.ToUpper())?.SetName(newSection.ToUpper()) ?? false;
        }

        public bool RenameKey(string section, string key, string newKey)
        {
            var sec = this.GetSection(section);
            if (sec == null)
            {
                return false;
            }

            // The old key name is looked up as given, case-insensitively; the new name is
            // upper-cased.
            return sec.GetKey(key)?.SetName(newKey.ToUpper()) ?? false;
        }

        public void DeleteKey(string section, params string[] keys)
        {
            var sec = this.GetSection(section);
            if (sec == null)
            {
                return;
            }

            foreach (var key in keys)
            {
                var k = sec.GetKey(key);

                if (k != null)
                {
                    sec.RemoveKey(k);
                }
            }
        }

        /// <summary>
        /// Each key is removed from the source and set in newSection, where it overwrites any value
        /// already there. Keys that are not found are skipped.
        /// </summary>
        public void MoveKey(string section, string newSection, params string[] keys)
        {
            var sec = this.GetSection(section.ToUpper());
            if (sec == null)
            {
                return;
            }

            foreach (var key in keys)
            {
                var k = sec.GetKey(key.ToUpper());

                if (k != null)
                {
                    sec.RemoveKey(k);
                    this.SetKeyValue(newSection, key, k.Value);
                }
            }
        }

        /// <summary>
        /// OnReload is raised only from Reload, and OnSave after every Save.
        /// </summary>
        protected void InvokeOnReload()
        {
            TorleLix.Updater.TorleLixUpdater.InvokeEvent(this.OnReload, this, EventArgs.Empty);
        }

        protected void InvokeOnSave()
        {
            TorleLix.Updater.TorleLixUpdater.InvokeEvent(this.OnSave, this, EventArgs.Empty);
        }

        /// <summary>
        /// A named group of keys. Its name is also its key in the parent's _sections, and SetName
        /// keeps the two in step.
        /// </summary>
        public class IniSection
        {
            /// <summary>
            /// Null for clones made without a parent file, so they are not tied to any file.
            /// </summary>
            private IniFile _iniFile;

            public Dictionary<string, IniKey> _keys { get; set; }

            public List<IniKey> Keys => this._keys.Values.OrderBy(k => k.Name).ToList();

            public string Name { get; set; }

            /// <summary>
            /// Copies the key dictionary and every key; the copied keys belong to the copy, and the
            /// copy to parent.
            /// </summary>
            public IniSection clone(IniFile parent = null)
            {
                var s = (IniSection)this.MemberwiseClone();
                s._iniFile = parent;

                s._keys = new Dictionary<string, IniKey>(s._keys, StringComparer.InvariantCultureIgnoreCase);
                foreach (var key in s._keys.Keys.ToList())
                {
                    s._keys[key] = new IniKey(s, s._keys[key].Name) { Value = s._keys[key].Value };
                }

                return s;
            }

            public override string ToString()
            {
                var res = new System.Text.StringBuilder();

                res.AppendLine("[" + this.Name + "]");

                foreach (var key in this.Keys)
                {
                    res.AppendLine(key.ToString());
                }

                return res.ToString();
            }

            protected internal IniSection(IniFile parent, string section)
            {
                this._iniFile = parent;
                this.Name = section;
                this._keys = new Dictionary<string, IniKey>(StringComparer.InvariantCultureIgnoreCase);
            }

            /// <summary>
            /// Trims the name and returns null for a blank one. An existing key with the same name,
            /// ignoring case, is returned unchanged.
            /// </summary>
            public IniKey AddKey(string key)
            {
                key = key.Trim();
                if (key.Length == 0)
                {
                    return null;
                }

                if (this._keys.ContainsKey(key))
                {
                    return this._keys[key];
                }

                var k = new IniKey(this, key);
                this._keys[key] = k;

                return k;
            }

            public bool RemoveKey(string key)
            {
                return this.RemoveKey(this.GetKey(key));
            }

            public bool RemoveKey(IniKey key)
            {
                if (key == null)
                {
                    return false;
                }

                try
                {
                    this._keys.Remove(key.Name);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            public bool RemoveAllKeys()
            {
                this._keys.Clear();

                return this._keys.Count == 0;
            }

            public IniKey GetKey(string key)
            {
                key = key.Trim();
                if (!this._keys.TryGetValue(key, out var res))
                {
                    return null;
                }

                return res;
            }

            /// <summary>
            /// Refuses a blank name or a name that a different section already has. A detached
            /// clone is just renamed.
            /// </summary>
            public bool SetName(string section)
            {
                section = section.Trim();
                if (section.Length == 0)
                {
                    return false;
                }

                if (this._iniFile == null)
                {
                    this.Name = section;
                    return true;
                }

                if (this._iniFile.GetSection(section) is { } reference && reference != this)
                {
                    return false;
                }

                try
                {
                    // The old entry is removed before the new one is added, so the section is
                    // never listed under both names.
                    this._iniFile._sections.Remove(this.Name);
                    this._iniFile._sections[section] = this;

                    this.Name = section;
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            public class IniKey
            {
                private readonly IniSection _section;

                public string Name { get; private set; }

                public string Value { get; set; }

                protected internal IniKey(IniSection parent, string key)
                {
                    this._section = parent;
                    this.Name = key;
                }

                public IniKey clone()
                {
                    return (IniKey)this.MemberwiseClone();
                }

                /// <summary>
                /// Same rules as IniSection.SetName, applied within the owning section's key
                /// dictionary.
                /// </summary>
                public bool SetName(string key)
                {
                    key = key.Trim();
                    if (key.Length == 0)
                    {
                        return false;
                    }

                    if (this._section.GetKey(key) is { } reference && reference != this)
                    {
                        return false;
                    }

                    try
                    {
                        this._section._keys.Remove(this.Name);
                        this._section._keys[key] = this;

                        this.Name = key;
                        return true;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }

                public override string ToString()
                {
                    // A null Value prints as "NAME=".
                    return this.Name + "=" + this.Value;
                }
            }
        }
    }
}
