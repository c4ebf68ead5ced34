/*
 * Scans a folder, and optionally its subfolders, into a WPF tree and sorts every file by extension
 * and numeric version suffix into three groups: old versions to purge, whole file types to delete,
 * and kept versions that may be renumbered. fillFolder defers fillFolderNow on the dispatcher,
 * which resets the counters and lists and calls addTreeFolder. addTreeFolder groups each folder's
 * files by base name and hands every group to buildFileRep, which uses deleteFiletype to fill
 * purgeList_purge, purgeList_delete and reversionList. The purge and delete buttons use those
 * lists through deleteFiles and purgeFiles, then rescan through Renew_Click, so the lists always
 * describe the most recent scan. The window also applies the theme, handles the license and update
 * dialogs, runs a background update check and can register itself in the per-user folder context
 * menu.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading;
using Microsoft.Win32;
using System.Linq;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;

using System.Windows.Markup;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Documents;

namespace GENIUS_TOOLS_Purge
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Milliseconds within which a second mouse-down on the title area counts as a double click
        /// in Drag_Mouse_Down; the constructor sets it to 200.
        /// </summary>
        public double Title_DoubleClickTimeout { get; set; }
        /// <summary>
        /// Time of the previous title mouse-down, compared against Title_DoubleClickTimeout and
        /// updated on every press.
        /// </summary>
        public DateTime Title_LastClick { get; set; }

        /// <summary>
        /// Per-extension candidate counters for the last scan: raiseCount raises them, resetCounter
        /// zeroes them and setCounterLabels shows them. Extensions matched only through the
        /// free-text lists are not counted unless they happen to be one of these names.
        /// </summary>
        int prt = 0, asm = 0, drw = 0, mfg = 0, frm = 0, sec = 0, dgm = 0, lay = 0, xch = 0, gph = 0, tbl = 0, sym = 0, txt = 0, igs = 0, inf = 0, dat = 0, fst = 0, bom = 0, tst = 0, m_p = 0, log = 0;

        /// <summary>
        /// Running number that gives every TreeViewItem of a scan a unique Name of the form
        /// "nodeN"; fillFolderNow resets it to zero before each scan.
        /// </summary>
        int glob_nr = 0;

        /// <summary>
        /// Full paths of files whose type is marked for deletion (deleteFiletype result 2), filled
        /// by buildFileRep and addPurge.
        /// </summary>
        List<string> purgeList_delete = new List<string>();
        /// <summary>
        /// Full paths of old versions of versioned types (deleteFiletype result 1) that exceed the
        /// keep-by-count or keep-by-age limit.
        /// </summary>
        List<string> purgeList_purge = new List<string>();
        /// <summary>
        /// Maps a base path without version suffix, such as "C:\p\part.prt", to the versions of it
        /// that were kept (-1 means no suffix); purgeFiles renames these entries.
        /// </summary>
        Dictionary<string, List<int> > reversionList = new Dictionary<string, List<int>>();
        /// <summary>
        /// Folders to skip while scanning. addTreeFolder compares each entry against the lowercased
        /// folder path by exact string equality, so an entry only matches when written in lowercase
        /// with no surrounding spaces.
        /// </summary>
        List<string> excludedir_list = new List<string>();

        /// <summary>
        /// Set to the current time after each scan and on every scroll change of the tree's scroll
        /// viewer.
        /// </summary>
        DateTime scrollnow = DateTime.MinValue;

        /// <summary>
        /// Files enumerated in the last scan, including files that are skipped because their names
        /// have no dot.
        /// </summary>
        int file_count = 0;
        /// <summary>
        /// Subfolders enumerated in the last scan, including recycle-bin and dot-prefixed folders
        /// that are never added to the tree.
        /// </summary>
        int folder_count = 0;

        System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker();

        /// <summary>
        /// args[0], when present, is the folder to open; the context-menu command registered by
        /// Install_RMB passes it as "%1".
        /// </summary>
        public MainWindow(string[] args)
        {
            // Removes both known theme dictionaries by Source URI and then merges the one named by
            // the Layout setting, so exactly one theme is active; FirstOrDefault yields null when
            // a theme is not merged.
            ResourceDictionary rsd = new ResourceDictionary();
            rsd.Source = new Uri("Styles\\blue.xaml", UriKind.Relative);
            Application.Current.Resources.MergedDictionaries.Remove(Application.Current.Resources.MergedDictionaries.FirstOrDefault(d => d.Source == rsd.Source));
            rsd.Source = new Uri("Styles\\black.xaml", UriKind.Relative);
            Application.Current.Resources.MergedDictionaries.Remove(Application.Current.Resources.MergedDictionaries.FirstOrDefault(d => d.Source == rsd.Source));
            // Layout holds "black" or "blue" as set by layout_black_Click and layout_blue_Click,
            // which build a new window so that this step runs again.
            rsd.Source = new Uri("Styles\\" + Properties.Settings.Default.Layout + ".xaml", UriKind.Relative);
            Application.Current.Resources.MergedDictionaries.Add(rsd);



            InitializeComponent();
            Title_DoubleClickTimeout = 200;
            Title_LastClick = DateTime.Now;
            // Appends the full four-part assembly version to the headline text.
            Headline.Content += " " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

            // The window is shown first, so the license and update dialogs below open while it is
            // already on screen.
            this.Show();

            // True when the license was accepted before this run; only then is the pending-update
            // prompt considered.
            Boolean shown_eula = false;
            // To save the license accept in a new accept version it's necessary to save it at a persistent file in 'ApplicationData'
            // If the license wasn't accept yet
            if ( !Properties.Settings.Default.accepted_license )
            {
                // If the license wasn't accept at an accept-version
                if(!File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\GALRORA\\GENIUS_TOOLS_Purge_accept.txt"))
                {
                    // The About dialog gets this window as its callback; after it closes, the
                    // setting is read again to see whether the license is now accepted.
                    var cwin = new About();
                    cwin.setCallback(this);
                    cwin.ShowDialog();
                    if (!Properties.Settings.Default.accepted_license)
                    {
                        Close();
                    }
                    else
                    {
                        // A license accepted just now skips the pending-update check for this run.
                        shown_eula = false;
                    }
                }
                // If the license was already accepted in an earlier version
                else
                {
                    // The accept marker file written by Install_RMB counts as an earlier
                    // acceptance, so it is copied into the settings and saved.
                    Properties.Settings.Default.accepted_license = true;
                    Properties.Settings.Default.Save();
                    shown_eula = true;
                }
            }
            else
            {
                shown_eula = true;
            }

            if (shown_eula)
            {
                // Check if a new update is installed but not yet used
                var path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\GALRORA\\GENIUS_TOOLS_Purge.exe";
                // The version file is written by Install_RMB(…, true) beside the copied executable
                // and records which version that copy is.
                var pathVersion = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\GALRORA\\GENIUS_TOOLS_Purge_version.txt";
                if (File.Exists(path))
                {
                    // "00" can never equal a four-part version string, so a missing version file
                    // always leads to the update prompt.
                    string read_version = "00";
                    if (File.Exists(pathVersion))
                        read_version = File.ReadAllLines(pathVersion)[0];
                    var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                    // Built as Major.Minor.Build.Revision, the same format Install_RMB writes, so
                    // a plain string comparison decides whether the installed copy is this
                    // version.
                    var current_version = version.Major.ToString() + "." + version.Minor.ToString() + "." + version.Build.ToString() + "." + version.Revision.ToString();
                    if (read_version != current_version)
                    {
                        var cwin = new UpdateContext();
                        cwin.setCallback(this);
                        cwin.ShowDialog();
                    }
                }
            }

            // If search automatically for updates is selected, the update will be searched in the background
            if (Properties.Settings.Default.search_for_Updates)
            {
                // The update check runs on its own thread so the window stays responsive; it is
                // STA because it may open a WPF window, and it is a background thread so it does
                // not keep the process alive after the window closes.
                Thread UpdateThread = new Thread(new UpdateWorker().DoWork);
                UpdateThread.SetApartmentState(ApartmentState.STA); // needs to be STA or throws exception
                UpdateThread.IsBackground = true;
                UpdateThread.Start();
            }


            try
            {
                // The setting is split on commas without trimming; a null setting throws, which is
                // caught and logged, leaving the list empty.
                excludedir_list.AddRange(Properties.Settings.Default.exclude_dirs.Split(','));
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
            } 
            // With no argument the scan starts in the user's temp folder.
            if (args.Length == 0)
            {
                var folder = System.IO.Path.GetTempPath();
                fillFolder(folder, (bool)folder_subfolder_cb.IsChecked);
            }
            else
            {
                string foldername = args[0];
                // A quoted drive root such as "D:\" reaches the program as D:" because the
                // backslash escapes the quote; removing the quote gives "D:" and the next step
                // turns it back into "D:\".
                if (foldername.EndsWith("\""))
                    foldername = foldername.Substring(0, foldername.Length - 1);
                // Without the backslash, "D:" would mean the current directory on that drive
                // rather than its root.
                if (foldername.EndsWith(":"))
                {
                    foldername += "\\";
                }
                fillFolder(foldername, (bool)folder_subfolder_cb.IsChecked);
            }
        }

        /// <summary>
        /// A press within Title_DoubleClickTimeout of the previous one toggles between maximized
        /// and normal; any other press starts a window drag. For example, two presses 150 ms apart
        /// toggle the state with the 200 ms timeout.
        /// </summary>
        private void Drag_Mouse_Down(object sender, RoutedEventArgs e)
        {
            if (Title_LastClick.AddMilliseconds(Title_DoubleClickTimeout) > DateTime.Now)
            {
                if (this.WindowState == WindowState.Maximized)
                {
                    this.WindowState = WindowState.Normal;
                }
                else
                {
                    this.WindowState = WindowState.Maximized;
                }
            }
            else
            {
                // DragMove needs the left button to be down, which holds inside this mouse-down
                // handler.
                DragMove();
            }
            Title_LastClick = DateTime.Now;
        }

        #region Button_clicks
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        //#################################
        #region SHFileOp
        public enum FileOperationType : uint
        {
            /// <summary>
            /// Only FO_DELETE is used, by deleteFiles, to send files to the recycle bin.
            /// </summary>
            FO_MOVE = 0x0001,
            FO_COPY = 0x0002,
            FO_DELETE = 0x0003,
            FO_RENAME = 0x0004,
        }
        [Flags]
        public enum FileOperationFlags : ushort
        {
            /// <summary>
            /// Bit values of the shell's file-operation flags; deleteFiles combines NOCONFIRMATION,
            /// ALLOWUNDO and WANTNUKEWARNING.
            /// </summary>
            FOF_SILENT = 0x0004,
            FOF_NOCONFIRMATION = 0x0010,
            FOF_ALLOWUNDO = 0x0040,
            FOF_SIMPLEPROGRESS = 0x0100,
            FOF_NOERRORUI = 0x0400,
            FOF_WANTNUKEWARNING = 0x4000
        }
        /// <summary>
        /// Sequential layout mirrors the shell's SHFILEOPSTRUCT field order; CharSet.Auto makes the
        /// strings marshal as Unicode on current Windows.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct SHFILEOPSTRUCT
        {
            public IntPtr hwnd;
            [MarshalAs(UnmanagedType.U4)]
            public FileOperationType wFunc;
            public string pFrom;
            public string pTo;
            public FileOperationFlags fFlags;
            [MarshalAs(UnmanagedType.Bool)]
            public bool fAnyOperationsAborted;
            public IntPtr hNameMappings;
            public string lpszProgressTitle;
        }
        /// <summary>
        /// Returns 0 on success and a nonzero error code otherwise, which is how deleteFiles counts
        /// successes and failures.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        static extern int SHFileOperation(ref SHFILEOPSTRUCT FileOp);
        #endregion
        //#################################

        private int addTreeFolder(ref TreeViewItem tv_folder, string folder, ref Dictionary<string, string> images, bool submenus, int deep)
        {
            // An excluded folder, including the starting folder itself, adds nothing and
            // contributes zero candidates.
            if(excludedir_list.Contains(folder.ToLower()))
            {
                return 0;
            }
            // Sums the candidates from recursive subfolder scans and from buildFileRep for this
            // folder's own files.
            int count = 0;
            try
            {
                // The subfolder list is built in full up front; an access or path error here is
                // caught below and ends the scan of this folder only.
                var dirs = new List<string>(Directory.EnumerateDirectories(folder));
                foreach (string file in dirs)
                {
                    folder_count++;
                    // Recycle-bin folders and folders whose names start with a dot are counted but
                    // never shown or scanned.
                    if (!file.ToLower().Contains("$recycle.bin") && !Path.GetFileName(file).StartsWith("."))
                    {
                        TreeViewItem foldertv = new TreeViewItem();
                        // The node label is the last path segment, taken after the final
                        // backslash.
                        var sp = buildSP(file.Substring(file.LastIndexOf("\\") + 1), images["gt_directory"], Colors.Black);
                        foldertv.Header = sp;
                        foldertv.Name = "node" + (glob_nr++).ToString();
                        int ret = 0;
                        if (submenus)
                        {
                            // A -1 from a subfolder scan is passed straight up without adding
                            // anything further to this node.
                            ret = addTreeFolder(ref foldertv, file, ref images, submenus, deep + 1);
                            if (ret == -1)
                                return -1;
                            count += ret;
                        }
                        // In the candidates-only view (a null IsChecked counts as checked), a
                        // subfolder node is dropped when its own scan found no candidates. Without
                        // the subfolder scan ret is always zero here, so subfolders appear only in
                        // the other views.
                        if (ret <= 0 && show_delete_candidates_tb.IsChecked != false)
                        {
                            continue;
                        }
                        else
                        {
                            tv_folder.Items.Add(foldertv);
                        }
                    }
                }
                // Files are grouped by base name so all numbered versions of one file are decided
                // together in buildFileRep.
                var files = new List<string>(Directory.EnumerateFiles(folder));
                Dictionary<string, List<int>> filesdict = new Dictionary<string, List<int>>();
                foreach (string file in files)
                {
                    file_count++;
                    string fname = file.Substring(file.LastIndexOf("\\") + 1);
                    // Names without any dot are skipped entirely: they get no node and are never
                    // candidates.
                    if (fname.Split('.').Length > 1)
                    {
                        int version;
                        // A numeric last segment is a version suffix: "part.prt.12" becomes base
                        // "part.prt" with version 12, while "part.prt" keeps its name with version
                        // -1 because "prt" is not a number.
                        if (!Int32.TryParse(fname.Substring(fname.LastIndexOf(".") + 1), out version))
                        {
                            version = -1;
                        }
                        else
                        {
                            fname = fname.Substring(0, fname.LastIndexOf("."));
                        }
                        // The dictionary uses its default case-sensitive comparer, so "A.prt.1"
                        // and "a.prt.2" form separate groups.
                        if (filesdict.ContainsKey(fname))
                        {
                            filesdict[fname].Add(version);
                        }
                        else
                        {
                            filesdict.Add(fname, new List<int>() { version });
                        }
                    }
                }
                files.Clear();
                foreach (var f in filesdict.Keys)
                {
                    // Each base name gets its tree nodes and list entries from buildFileRep, whose
                    // return value is its candidate count.
                    count += buildFileRep(folder, tv_folder, f, filesdict[f], images);
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                Console.WriteLine(ex.Message);
            }
            catch (System.IO.PathTooLongException ex)
            {
                Console.WriteLine(ex.Message);
            }
            catch (System.ArgumentException ex)
            {
                Console.WriteLine(ex.Message);
            }
            catch (System.IO.DirectoryNotFoundException ex)
            {
                Console.WriteLine(ex.Message);
                // A single-letter folder such as "C" is a relative path that is not found, so it
                // is retried once as the drive root "C:\".
                if (folder.Length == 1)
                {
                    count += addTreeFolder(ref tv_folder, folder + ":\\", ref images, submenus, deep);
                }
                else
                {
                    MessageBox.Show(Properties.Resources.pathNotPossible + folder, Properties.Resources.Information);
                }
            }
            return count;
        }

        /// <summary>
        /// Counts one candidate, raises the counter for the extension of the base name (for
        /// "part.prt" that is prt) and rebuilds the full path, adding ".version" unless the version
        /// is -1. dt 1 goes to the purge list and any other value to the delete list.
        /// </summary>
        private void addPurge(ref int candid, ref int dt, string folder, string filename, int version)
        {
            candid++;
            raiseCount(filename.Substring(filename.LastIndexOf(".") + 1).ToLower());
            if (dt == 1)
                purgeList_purge.Add(folder + "\\" + filename + ( version != -1 ? "." + version.ToString() : ""));
            else
                purgeList_delete.Add(folder + "\\" + filename + (version != -1 ? "." + version.ToString() : ""));
        }
        /// <summary>
        /// Key is the full base path, and versions are appended in the ascending order in which
        /// buildFileRep visits them.
        /// </summary>
        private void addReversion( string folder, string filename, int version )
        {
            if (reversionList.ContainsKey(folder + "\\" + filename))
                reversionList[folder + "\\" + filename].Add(version);
            else
                reversionList.Add(folder + "\\" + filename, new List<int>() { version });
        }

        /// <summary>
        /// Builds the nodes for one base name and all its versions, decides for each version
        /// whether it is a candidate, and returns the number of candidates. The grouped view puts
        /// the versions under one parent node, while the flat view adds one node per version.
        /// </summary>
        private int buildFileRep(string folder, TreeViewItem tv_folder, string filename, List<int> versions, Dictionary<string, string> images)
        {
            // Ascending sort puts the oldest version at index 0 and the unsuffixed -1 first, which
            // the index-based keep rules below depend on.
            versions.Sort();
            // Only picks the icon; with no dot in the name the whole name becomes the key and the
            // generic file icon is used.
            string exttype = filename.Substring(filename.LastIndexOf(".") + 1);
            string image = images["gt_file"];
            StackPanel sp;
            if (images.ContainsKey(exttype))
            {
                image = images[exttype];
            }

            int candid = 0;
            // Ages are compared in whole dates, so the time of day does not matter.
            DateTime now = DateTime.Now.Date;
            if (show_grouped_tb.IsChecked == true)
            {
                // A lone unsuffixed file in the grouped view can only be a candidate through a
                // delete type (2); this branch does not record it in reversionList.
                if (versions.Count == 1 && versions[0] == -1)
                {
                    TreeViewItem filetv = new TreeViewItem();
                    Color color = Colors.Black;
                    int filetype = deleteFiletype(filename);
                    if (filetype == 2)
                    {
                        color = Colors.Red;
                        raiseCount(filename.Substring(filename.LastIndexOf(".") + 1).ToLower());
                        candid++;
                        purgeList_delete.Add(folder + "\\" + filename);
                    }
                    sp = buildSP(filename, image, color);
                    filetv.Header = sp;
                    filetv.Name = "node" + (glob_nr++).ToString();
                    tv_folder.Items.Add(filetv);
                }
                else
                {
                    TreeViewItem filetv = new TreeViewItem();
                    int candid2 = 0;
                    for (int i = 0; i < versions.Count; i++)
                    {
                        TreeViewItem filetvv = new TreeViewItem();
                        Color color2 = Colors.Black;
                        int filetype = deleteFiletype(filename);
                        // Worked example for five versions [1,2,3,4,5] with keep 2: 5 - 2 - i > 0
                        // holds for i = 0..2, so versions 1-3 are purged and 4-5 are kept. Under
                        // the age rule the newest version (i = Count - 1) is never a candidate,
                        // and an older one is a candidate only if its creation date is more than
                        // keep_days days ago, for example 10 > 7. int.Parse relies on the
                        // textboxes holding integers, which Renew_Click checks before rescanning.
                        if (filetype == 2 // file type to delete
                            || ((bool)number_of_versions.IsChecked && filetype == 1 && versions.Count - int.Parse(keep_version_tb.Text) - i > 0)  // number of versions checkbox selected and the number is reached
                            || ((bool)number_of_days.IsChecked && filetype == 1 && versions.Count - 1 - i > 0 // number of days checkbox selected and the number is reached
                                    && (now - File.GetCreationTime(folder + "/" + filename + (versions[i] == -1 ? "" : "." + versions[i])).Date).TotalDays > int.Parse(keep_days_tb.Text))
                            )
                        {
                            color2 = Colors.Red;

                            // candid2 counts only this group's candidates for its header, while
                            // addPurge raises the overall count.
                            candid2++;
                            addPurge(ref candid, ref filetype, folder, filename, versions[i]);
                        }
                        else
                        {
                            // A version of a versioned type that survives is recorded so
                            // purgeFiles can renumber it later.
                            if (filetype == 1)
                                addReversion(folder, filename, versions[i]);
                        }
                        sp = buildSP(filename + (versions[i] == -1 ? "" : "." + versions[i]), image, color2);
                        filetvv.Header = sp;
                        filetvv.Name = "node" + (glob_nr++).ToString();
                        filetv.Items.Add(filetvv);
                    }
                    // The parent header shows candidates against total, for example
                    // "part.prt(3/5)", and turns red when any version is a candidate.
                    sp = buildSP(filename + "(" + candid2.ToString() + "/" + versions.Count.ToString() + ")", image, (candid2 > 0 ? Colors.Red : Colors.Black));
                    filetv.Header = sp;
                    filetv.Name = "node" + (glob_nr++).ToString();
                    tv_folder.Items.Add(filetv);
                }
            }
            else
            {
                // The flat view repeats the same rules with one top-level node per version under
                // the folder node.
                for (int i = 0; i < versions.Count; i++)
                {
                    TreeViewItem filetv = new TreeViewItem();
                    Color color = Colors.Black;
                    int filetype = deleteFiletype(filename);
                    if (filetype == 2  // file type to delete
                        || ((bool)number_of_versions.IsChecked && filetype == 1 && versions.Count - int.Parse(keep_version_tb.Text) - i > 0)  // number of versions checkbox selected and the number is reached
                        || ((bool)number_of_days.IsChecked && filetype == 1 && versions.Count - 1 - i > 0 // number of days checkbox selected and the number is reached
                                && (now - File.GetCreationTime(folder + "/" + filename + (versions[i] == -1 ? "" : "." + versions[i])).Date).TotalDays > int.Parse(keep_days_tb.Text))
                    )
                    {
                        color = Colors.Red;

                        addPurge(ref candid, ref filetype, folder, filename, versions[i]);
                    }
                    else
                    {
                        // In the candidates-only view, versions that are not candidates get no
                        // node, but kept versions of versioned types are still recorded in
                        // reversionList first.
                        if (filetype == 1)
                        {
                            addReversion(folder, filename, versions[i]);
                            if ((bool)show_delete_candidates_tb.IsChecked)
                                continue;
                        }
                        else if ((bool)show_delete_candidates_tb.IsChecked)
                            continue;
                    }

                    sp = buildSP(filename + (versions[i] == -1 ? "" : "." + versions[i]), image, color);
                    filetv.Header = sp;
                    filetv.Name = "node" + (glob_nr++).ToString();
                    tv_folder.Items.Add(filetv);
                }
            }
            return candid;
        }


        /// <summary>
        /// Expects a lowercased extension; any extension not listed is ignored without error.
        /// </summary>
        private void raiseCount(string p)
        {
            switch (p)
            {
                case "prt": prt++; break;
                case "asm": asm++; break;
                case "drw": drw++; break;
                case "mfg": mfg++; break;
                case "frm": frm++; break;
                case "sec": sec++; break;
                case "dgm": dgm++; break;
                case "lay": lay++; break;
                case "gph": gph++; break;
                case "tbl": tbl++; break;
                case "sym": sym++; break;
                case "xch": xch++; break;
                case "txt": txt++; break;
                case "igs": igs++; break;
                case "inf": inf++; break;
                case "dat": dat++; break;
                case "fst": fst++; break;
                case "bom": bom++; break;
                case "tst": tst++; break;
                case "m_p": m_p++; break;
                case "log": log++; break;
                default: break;
            }
        }

        /// <summary>
        /// Escapes the pattern and turns * into .* and ? into . , anchored at both ends: "*.log.*"
        /// becomes "^.*\.log\..*$". Matching is case-sensitive because no options are passed.
        /// </summary>
        static public string WildcardToRegex(string pattern)
        {
            return "^" + Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$";
        }

        /// <summary>
        /// Returns 0 to keep, 1 to purge older versions, or 2 to delete every file of the type. The
        /// extension checkboxes are checked first; a known extension whose checkbox is off falls
        /// through to the free-text lists, and the purge list is checked before the delete list, so
        /// an entry in both yields 1.
        /// </summary>
        private int deleteFiletype(string filename)
        {
            // A base name without a dot is kept before the free-text lists are consulted, so no
            // pattern ever applies to it.
            if(filename.LastIndexOf(".") == -1)
            {
                return 0;
            }
            var ext = filename.Substring(filename.LastIndexOf(".") + 1).ToLower();

            switch (ext)
            {
                case "prt":
                    if ((bool)prt_cb.IsChecked)
                        return 1;
                    break;
                case "asm":
                    if ((bool)asm_cb.IsChecked)
                        return 1;
                    break;
                case "drw":
                    if ((bool)drw_cb.IsChecked)
                        return 1;
                    break;
                case "mfg":
                    if ((bool)mfg_cb.IsChecked)
                        return 1;
                    break;
                case "frm":
                    if ((bool)frm_cb.IsChecked)
                        return 1;
                    break;
                case "sec":
                    if ((bool)sec_cb.IsChecked)
                        return 1;
                    break;
                case "dgm":
                    if ((bool)dgm_cb.IsChecked)
                        return 1;
                    break;
                case "lay":
                    if ((bool)lay_cb.IsChecked)
                        return 1;
                    break;
                case "gph":
                    if ((bool)gph_cb.IsChecked)
                        return 1;
                    break;
                case "tbl":
                    if ((bool)tbl_cb.IsChecked)
                        return 1;
                    break;
                case "sym":
                    if ((bool)sym_cb.IsChecked)
                        return 1;
                    break;
                case "xch":
                    if ((bool)xch_cb.IsChecked)
                        return 1;
                    break;
                case "txt":
                    if ((bool)txt_cb.IsChecked)
                        return 2;
                    break;
                case "igs":
                    if ((bool)igs_cb.IsChecked)
                        return 2;
                    break;
                case "inf":
                    if ((bool)inf_cb.IsChecked)
                        return 2;
                    break;
                case "dat":
                    if ((bool)dat_cb.IsChecked)
                        return 2;
                    break;
                case "fst":
                    if ((bool)fst_cb.IsChecked)
                        return 2;
                    break;
                case "bom":
                    if ((bool)bom_cb.IsChecked)
                        return 2;
                    break;
                case "tst":
                    if ((bool)tst_cb.IsChecked)
                        return 2;
                    break;
                case "m_p":
                    if ((bool)m_p_cb.IsChecked)
                        return 2;
                    break;
                case "log":
                    if ((bool)log_cb.IsChecked)
                        return 2;
                    break;
                default:
                    break;
            }
            // Entries containing a dot are patterns matched against the base name without version
            // suffix: either /regex/ (unanchored) or a wildcard. Entries without a dot are
            // compared with the extension case-insensitively, so "bak" matches "x.BAK". Entries
            // are not trimmed, so " bak" matches nothing.
            if (ext_to_purge_tb.Text.Length > 0)
            {
                string[] arr_remove = ext_to_purge_tb.Text.Split(',');
                foreach (var e in arr_remove)
                {
                    if(e.Contains('.'))
                    {
                        string e_check = e;
                        if(e_check.StartsWith("/") && e_check.EndsWith("/") && e_check.Length >= 2)
                        {
                            e_check = e_check.Substring(1, e_check.Length - 2);
                        }
                        else
                            e_check = WildcardToRegex(e_check);
                        // An invalid regular expression throws here; it is logged and that entry
                        // is skipped.
                        try
                        {
                            if (Regex.Match(filename, e_check).Success)
                            {
                                return 1;
                            }
                        }
                        catch ( Exception regex_ex )
                        {
                            Console.WriteLine(regex_ex.Message);
                        }
                    }
                    else if (ext == e.ToLower())
                        return 1;
                }
            }
            // The same matching as above, but a hit marks the file for deletion (2).
            if (ext_to_delete_tb.Text.Length > 0)
            {
                string[] arr_remove = ext_to_delete_tb.Text.Split(',');
                foreach (var e in arr_remove)
                {
                    if (e.Contains('.'))
                    {
                        string e_check = e;
                        if (e_check.StartsWith("/") && e_check.EndsWith("/") && e_check.Length >= 2)
                        {
                            e_check = e_check.Substring(1, e_check.Length - 2);
                        }
                        else
                            e_check = WildcardToRegex(e_check);
                        try
                        {
                            if (Regex.Match(filename, e_check).Success)
                            {
                                return 2;
                            }
                        }
                        catch (Exception regex_ex )
                        {
                            System.Console.WriteLine(regex_ex.Message);
                        }
                    }
                    else if (ext == e.ToLower())
                        return 2;
                }
            }
            return 0;
        }

        /// <summary>
        /// Builds a tree header from an icon and a colored label on a white background, creating a
        /// new BitmapImage for every node; red marks candidates.
        /// </summary>
        private StackPanel buildSP(string fname, string image, Color color)
        {
            StackPanel sp = new StackPanel() { Orientation = Orientation.Horizontal };
            Image fileimage = new Image()
            {
                Source = new BitmapImage(new Uri(image, UriKind.RelativeOrAbsolute))
            };
            sp.Children.Add(fileimage);
            var filelabel = new TextBlock();
            filelabel.Foreground = new SolidColorBrush(color);

            filelabel.Text = fname;
            filelabel.Margin = new Thickness(5, 5, 0, 2);
            sp.Children.Add(filelabel);
            sp.Background = new SolidColorBrush(Colors.White);
            return sp;
        }

        /// <summary>
        /// Walks the tree depth-first and returns the Names of all expanded nodes.
        /// </summary>
        private List<string> collectExpandedNodes(ItemCollection Nodes)
        {
            List<string> lst = new List<string>();
            foreach (TreeViewItem node in Nodes)
            {
                if (node.IsExpanded)
                {
                    lst.Add(node.Name);
                }
                if (node.Items.Count > 0)
                {
                    lst.AddRange(collectExpandedNodes(node.Items));
                }
            }
            return lst;
        }
        /// <summary>
        /// Clears IsSelected throughout the tree, starting from its generated containers.
        /// </summary>
        public static void ClearSelection(TreeView treeView)
        {
            if (null != treeView)
            {
                ClearSelection(treeView.Items, treeView.ItemContainerGenerator);
            }
        }
        //------------------------------------------------------------------------
        private static void ClearSelection(ItemCollection collection,   ItemContainerGenerator generator)
        {
            // Items whose containers have not been generated, for example inside collapsed nodes,
            // return null and are skipped together with their children.
            if (null != collection && null != generator)
            {
                for (int i = 0; i < collection.Count; i++)
                {
                    TreeViewItem item = generator.ContainerFromIndex(i) as TreeViewItem;
                    if (null != item)
                    {
                        ClearSelection(item.Items, item.ItemContainerGenerator);
                        item.IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// Performs the scan on the UI thread: it updates the path box, rebuilds the tree and
        /// lists, sets the counter labels and then hides the busy overlay.
        /// </summary>
        public void fillFolderNow(string folder, bool submenus = false)
        {
            folder_tb.Text = folder;
            // Names starting with "::" are shell namespace paths rather than file-system folders
            // and are rejected.
            if (folder.StartsWith("::"))
            {
                MessageBox.Show(Properties.Resources.pathNotPossible + folder, Properties.Resources.Information);
                return;
            }
            glob_nr = 0;
            folder_count = 0;
            file_count = 0;
            // Icons are keyed by extension; extensions missing here fall back to "gt_file" in
            // buildFileRep.
            Dictionary<string, string> images = new Dictionary<string, string>();
            images.Add("gt_directory", "/GENIUS_TOOLS_Purge;component/Images/folder.png");
            images.Add("gt_file", "/GENIUS_TOOLS_Purge;component/Images/file.png");
            images.Add("asm", "/GENIUS_TOOLS_Purge;component/Images/asm.png");
            images.Add("dgm", "/GENIUS_TOOLS_Purge;component/Images/dgm.png");
            images.Add("drw", "/GENIUS_TOOLS_Purge;component/Images/drw.png");
            images.Add("frm", "/GENIUS_TOOLS_Purge;component/Images/frm.png");
            images.Add("lay", "/GENIUS_TOOLS_Purge;component/Images/lay.png");
            images.Add("mfg", "/GENIUS_TOOLS_Purge;component/Images/mfg.png");
            images.Add("prt", "/GENIUS_TOOLS_Purge;component/Images/prt.png");
            images.Add("sec", "/GENIUS_TOOLS_Purge;component/Images/sec.png");
            images.Add("gph", "/GENIUS_TOOLS_Purge;component/Images/gph.png");
            images.Add("tbl", "/GENIUS_TOOLS_Purge;component/Images/tbl.png");
            images.Add("sym", "/GENIUS_TOOLS_Purge;component/Images/sym.png");
            images.Add("xch", "/GENIUS_TOOLS_Purge;component/Images/xch.png");

            TreeViewItem tv_folder = new TreeViewItem();
            try
            {
                StackPanel sp = buildSP(folder, images["gt_directory"], Colors.Black);
                tv_folder.Header = sp;

                // Counters and lists are cleared before addTreeFolder appends to them, so they
                // hold only this scan's results.
                resetCounter();
                purgeList_purge.Clear();
                purgeList_delete.Clear();
                reversionList.Clear();

                int ret = addTreeFolder(ref tv_folder, folder, ref images, submenus, 0);

                if (ret == -1)
                {
                    candid_lbl.Content = "Error";
                    return;
                }
                else
                    candid_lbl.Content = ret.ToString();

                setCounterLabels();

                // Removes the previous scan's tree before the new root is added.
                for (int i = folder_tv.Items.Count - 1; i > 0; i--)
                    folder_tv.Items.RemoveAt(i);
                folder_tv.Items.Clear();

                // Invoking an empty delegate at Background priority lets the dispatcher first
                // process pending higher-priority work, such as rendering the overlay.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));
                // The new subtree is expanded before it is added to folder_tv.
                tv_folder.ExpandSubtree();
                scrollnow = DateTime.Now;
                folder_tv.Items.Add(tv_folder);

                // At ContextIdle priority, after layout, the root is scrolled into view and the
                // overlay shown by fillFolder is hidden.
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    if (!folder_tv.Items.IsEmpty)
                        (folder_tv.Items.GetItemAt(0) as TreeViewItem).BringIntoView();
                    folder_block.Visibility = Visibility.Hidden;
                }), System.Windows.Threading.DispatcherPriority.ContextIdle, null);
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.ToString());
                if (folder != "")
                {
                    MessageBox.Show(Properties.Resources.pathNotPossible + folder, Properties.Resources.Information);
                }
                else
                {
                    MessageBox.Show("Folder scheinbar namenlos");
                }
                return;
            }
        }

        /// <summary>
        /// Shows the busy overlay and queues the scan at ContextIdle so the overlay can render
        /// first; the caller returns before the scan runs.
        /// </summary>
        private void fillFolder(string folder, bool submenus = false)
        {
            folder_block.Visibility = Visibility.Visible;
            this.Dispatcher.BeginInvoke((Action)(() => { fillFolderNow(folder, submenus); }), System.Windows.Threading.DispatcherPriority.ContextIdle, null);
        }

        private void myScrollViewer_ScrollChanged(Object obj, ScrollChangedEventArgs args)
        {
            scrollnow = DateTime.Now;
        }
        /// <summary>
        /// Depth-first search that returns the first node with the given Name, or null.
        /// </summary>
        private TreeViewItem FindNodeByName(ItemCollection NodesCollection, string Name)
        {
            TreeViewItem fNode = null;

            foreach (TreeViewItem mNode in NodesCollection)
            {
                if (mNode.Name == Name)
                {
                    fNode = mNode; // if this is the node we are looking for, get out
                }
                else if (mNode.Items.Count > 0) // otherwise recursively search child nodes, if we have any
                {
                    fNode = FindNodeByName(mNode.Items, Name);
                }
                if (fNode != null)
                {
                    return fNode;
                }
            }
            return fNode;
        }

        /// <summary>
        /// The m_p label uses "m__p" because a single underscore in a WPF label marks an access
        /// key, and two underscores display as one.
        /// </summary>
        private void setCounterLabels()
        {
            prt_lbl.Content = "prt (" + prt +  ")";
            asm_lbl.Content = "asm (" + asm + ")";
            drw_lbl.Content = "drw (" + drw + ")";
            mfg_lbl.Content = "mfg (" + mfg + ")";
            frm_lbl.Content = "frm (" + frm + ")";
            sec_lbl.Content = "sec (" + sec + ")";
            dgm_lbl.Content = "dgm (" + dgm + ")";
            lay_lbl.Content = "lay (" + lay + ")";
            gph_lbl.Content = "gph (" + gph + ")";
            tbl_lbl.Content = "tbl (" + tbl + ")";
            sym_lbl.Content = "sym (" + sym + ")";
            xch_lbl.Content = "xch (" + xch + ")";
            txt_lbl.Content = "txt (" + txt + ")";
            igs_lbl.Content = "igs (" + igs + ")";
            inf_lbl.Content = "inf (" + inf + ")";
            dat_lbl.Content = "dat (" + dat + ")";
            fst_lbl.Content = "fst (" + fst + ")";
            bom_lbl.Content = "bom (" + bom + ")";
            tst_lbl.Content = "tst (" + tst + ")";
            // A double underscore renders as one visible underscore.
            m_p_lbl.Content = "m__p (" + m_p + ")";
            log_lbl.Content = "log (" + log + ")";
        }

        private void resetCounter()
        {
            prt = 0;
            asm = 0;
            drw = 0;
            mfg = 0;
            frm = 0;
            sec = 0;
            dgm = 0;
            lay = 0;
            gph = 0;
            tbl = 0;
            sym = 0; 
            xch = 0;
            txt = 0; 
            igs = 0; 
            inf = 0; 
            dat = 0; 
            fst = 0; 
            bom = 0; 
            tst = 0; 
            m_p = 0; 
            log = 0;
        }

        /// <summary>
        /// Deletes every path in the list and adds to del on success or delf on failure, with both
        /// counts passed in so several lists can share one tally.
        /// </summary>
        private void deleteFiles(ref int del, ref int delf, List<string> purgeList)
        {
            foreach (string todelete in purgeList)
            {
                try
                {
                    if (this.del_is_move_to_trash.IsChecked)
                    {
                        // pFrom must be a double-null-terminated list; FOF_ALLOWUNDO sends the
                        // file to the recycle bin, NOCONFIRMATION suppresses the prompt, and
                        // WANTNUKEWARNING warns when the file would be removed permanently
                        // instead.
                        SHFILEOPSTRUCT fileop = new SHFILEOPSTRUCT
                        {
                            wFunc = FileOperationType.FO_DELETE
                            ,
                            pFrom = todelete + "\0" + "\0"
                            ,
                            fFlags = FileOperationFlags.FOF_NOCONFIRMATION | FileOperationFlags.FOF_ALLOWUNDO | FileOperationFlags.FOF_WANTNUKEWARNING
                        };
                        var result = SHFileOperation(ref fileop);
                        if (result == 0) // success
                            del++;
                        else
                            delf++;
                    }
                    else
                    {
                        // Permanent deletion; File.Delete does not throw for a missing file, so
                        // such a path still counts as deleted.
                        File.Delete(todelete);
                        del++;
                    }
                }
                catch (Exception ex)
                {
                    delf++;
                }
            }
        }
        /// <summary>
        /// Renames every kept version from reversionList unless "keep current" is selected. With
        /// "set version to 1", part.prt.5 becomes part.prt.1; with "delete version ending" it
        /// becomes part.prt. A source equal to its destination is skipped, and File.Move throws if
        /// the destination exists, which counts in mvf. When several versions of one name are kept,
        /// they target the same destination, so at most the first move succeeds.
        /// </summary>
        private void purgeFiles(ref int mv, ref int mvf)
        {
            if (keep_current_rb.IsChecked == false)
                foreach (string fname in reversionList.Keys)
                    foreach (var version in reversionList[fname])
                    {
                        if ((bool)set_version_to_rb.IsChecked)
                        {
                            string source = fname + (version != -1 ? "." + version.ToString() : "");
                            string dest = fname + "." + set_version_to_number_tb.Text;
                            if (source != dest)
                            {
                                try { File.Move(source, dest); mv++; }
                                catch (Exception ex) { mvf++; }
                            }
                        }
                        else if ((bool)delete_version_ending.IsChecked)
                        {
                            string source = fname + (version != -1 ? "." + version.ToString() : "");
                            string dest = fname;
                            if (source != dest)
                            {
                                try { File.Move(source, dest); mv++; }
                                catch (Exception ex) { mvf++; }
                            }
                        }
                    }
        }
        /// <summary>
        /// Deletes the delete list and then the purge list, renames the kept versions, shows the
        /// summary if enabled, and rescans.
        /// </summary>
        private void Purge_Click(object sender, RoutedEventArgs e)
        {
            int del = 0, delf = 0, mv = 0, mvf = 0;
            deleteFiles( ref del, ref delf, purgeList_delete);
            deleteFiles(ref del, ref delf, purgeList_purge);
            // Renaming comes after deletion so a destination name that was itself a candidate is
            // already free.
            purgeFiles(ref mv, ref mvf);
            if((bool)show_finish_dialog.IsChecked)
                MessageBox.Show(Properties.Resources.PurgeDeleteFinish.Replace("$del$", del.ToString()).Replace("$delf$", delf.ToString()).Replace("$mv$", mv.ToString()).Replace("$mvf$", mvf.ToString()), Properties.Resources.Information);
            // The rescan rebuilds the lists; without it they would still hold paths that have
            // already been removed.
            Renew_Click(sender, e);
        }


        /// <summary>
        /// Uses the WinForms folder dialog, starting at the current path, and rescans only when the
        /// user confirms.
        /// </summary>
        private void select_new_folder(object sender, RoutedEventArgs e)
        {
            var fbd = new System.Windows.Forms.FolderBrowserDialog();
            fbd.Description = Properties.Resources.PleaseChooseFolder;
            fbd.SelectedPath = folder_tb.Text;
            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                folder_tb.Text = fbd.SelectedPath;
                Renew_Click(sender, e);
            }
        }

        private void Save_Configuration_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.Save();
            MessageBox.Show(Properties.Resources.configurationSaved + @" C:\Users\<Username>\AppData\Local\GALRORA\", Properties.Resources.Information);
        }

        /// <summary>
        /// WPF can raise change handlers during InitializeComponent, before later controls exist,
        /// so each control is checked for null before use.
        /// </summary>
        private void Renew_Click(object sender, RoutedEventArgs e)
        {
            if (folder_subfolder_cb == null)
                return;
            if (show_all_tb == null)
                return;
            if (show_grouped_tb == null)
                return;
            if (show_delete_candidates_tb == null)
                return;
            if (keep_version_tb == null)
                return;
            if (keep_days_tb == null)
                return;

            // Both keep values must parse as integers before a rescan, because buildFileRep calls
            // int.Parse on them.
            int keep_version;
            if (!int.TryParse(keep_version_tb.Text, out keep_version))
            {
                MessageBox.Show(Properties.Resources.KeepVersionNoNumber, Properties.Resources.Information);
                return;
            }
            int keep_days;
            if (!int.TryParse(keep_days_tb.Text, out keep_days))
            {
                MessageBox.Show(Properties.Resources.KeepDaysNoNumber, Properties.Resources.Information);
                return;
            }
            fillFolder(folder_tb.Text, (bool)folder_subfolder_cb.IsChecked);
        }

        /// <summary>
        /// Shows a salmon background while the text is not a non-negative integer.
        /// </summary>
        private void set_version_to_number_tb_KeyUp(object sender, KeyEventArgs e)
        {
            int num = 0;
            if (!int.TryParse(set_version_to_number_tb.Text, out num) || num < 0)
                set_version_to_number_tb.Background = new SolidColorBrush(Colors.LightSalmon);
            else
                set_version_to_number_tb.Background = new SolidColorBrush(Colors.White);
        }
        private void keep_days_tb_KeyUp(object sender, KeyEventArgs e)
        {
            int num = 0;
            if (!int.TryParse(keep_days_tb.Text, out num) || num < 0)
                keep_days_tb.Background = new SolidColorBrush(Colors.LightSalmon);
            else
                keep_days_tb.Background = new SolidColorBrush(Colors.White);
        }
        /// <summary>
        /// Keep-version must be at least 1; only a valid value triggers refreshOptions here,
        /// although the TextChanged handler calls it on every edit anyway.
        /// </summary>
        private void keep_version_tb_KeyUp(object sender, KeyEventArgs e)
        {
            int num = 0;
            if (!int.TryParse(keep_version_tb.Text, out num) || num < 1)
            {
                keep_version_tb.Background = new SolidColorBrush(Colors.LightSalmon);
            }
            else
            {
                keep_version_tb.Background = new SolidColorBrush(Colors.White);
                refreshOptions(sender, e);
            }
        }

        /// <summary>
        /// Acts as a toggle for the per-user folder context-menu entry: an existing entry is
        /// removed and, unless push_install is set, the method stops there. Otherwise it copies the
        /// running executable into the application-data folder, registers it, writes the accept
        /// marker and, if writeVersion is set, the version file.
        /// </summary>
        public void Install_RMB(bool push_install, bool writeVersion)
        {
            string key = @"Software\Classes\Folder\shell\gt_purge";
            string key2 = @"Software\Classes\Folder\shell\gt_purge\command";

            bool was_installed = false;
            // prevent an error with the installation shell\gt_purge gets edited by user
            try
            {
                // The command subkey is deleted before its parent because DeleteSubKey fails on a
                // key that still has subkeys.
                Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(key2);
                if (rk != null)
                {
                    rk.Close();
                    Microsoft.Win32.Registry.CurrentUser.DeleteSubKey(key2);
                    was_installed = true;
                }
                rk = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(key);
                if (rk != null)
                {
                    rk.Close();
                    Microsoft.Win32.Registry.CurrentUser.DeleteSubKey(key);
                    was_installed = true;
                }
            }catch (Exception ex)
            {
                MessageBox.Show(this, ex.ToString());
            }
            if(was_installed && !push_install)
            {
                MessageBox.Show(this, Properties.Resources.UninstalledFromRMBMenu);
                return;
            }
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\GALRORA\\";
            var path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\GALRORA\\GENIUS_TOOLS_Purge.exe";
            // CodeBase is a file URI, so GetDirectoryName yields "file:\C:\dir" for a local path
            // and "file:\server\share" for a network path; removing "file:\" and adding "\\" when
            // the second character is not ':' restores the UNC form "\\server\share".
            var source = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase), AppDomain.CurrentDomain.FriendlyName);
            path = path.Replace(@"file:\", "");
            source = source.Replace(@"file:\", "");
            if (source.ElementAt(1) != ':')
            {
                source = @"\\" + source;
            }

            try
            {
                if (!Directory.Exists(folder))
                {
                    try
                    {
                        Directory.CreateDirectory(folder);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
                // Overwrites any earlier copy, so the registered command always runs the version
                // that installed it.
                File.Copy(source, path, true);
                RegistryKey rk = null;
                RegistryKey rk2 = null;
                try
                {
                    rk = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(key);
                    if (rk != null)
                    {
                        rk.SetValue("", "GENIUS TOOLS Purge");
                        // ",0" selects the first icon resource of the copied executable.
                        rk.SetValue("Icon", path + ",0");

                    }
                    rk2 = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(key2);
                    if (rk2 != null)
                    {
                        // The quoted "%1" hands the clicked folder to the constructor as args[0].
                        rk2.SetValue("", "\"" + path + "\" \"%1\"");
                        if (!push_install)
                        {
                            MessageBox.Show(this, Properties.Resources.InstalledToRMBMenu);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.ToString());
                }
                finally
                {
                    if (rk != null)
                        rk.Close();
                    if (rk2 != null)
                        rk2.Close();
                }
                // The constructor treats the existence of this marker as an earlier license
                // acceptance.
                var pathAccept = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\GALRORA\\GENIUS_TOOLS_Purge_accept.txt";
                if (!File.Exists(pathAccept))
                {
                    File.Create(pathAccept);
                }
                // Recording the version lets the constructor's pending-update check match this
                // copy.
                if(writeVersion)
                {
                    var pathVersion = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\GALRORA\\GENIUS_TOOLS_Purge_version.txt";
                    var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
                    var strVersion = version.Major.ToString() + "." + version.Minor.ToString() + "." + version.Build.ToString() + "." + version.Revision.ToString();
                    File.WriteAllText(pathVersion, strVersion);
                }


            }
            catch (Exception ex)
            {
                MessageBox.Show("Failure at the installation on the RMB. \nTry to write " + source + " to " + path, Properties.Resources.Information);
                MessageBox.Show(ex.Message, Properties.Resources.Information);
            }
        }
        public void Install_RMB_Click(object sender, RoutedEventArgs e)
        {
            Install_RMB(false, false);
        }
        /// <summary>
        /// Writes the delete list followed by the purge list to a temp file and opens it in
        /// Notepad.
        /// </summary>
        private void Save_purge_list_Click(object sender, RoutedEventArgs e)
        {
            string path = Path.GetTempPath() + "\\purge_list.txt";
            File.Delete(path);
            File.WriteAllLines(path, purgeList_delete);
            File.AppendAllLines(path, purgeList_purge);
            Process.Start("notepad.exe", path);
        }

        private void Save_reversion_list_Click(object sender, RoutedEventArgs e)
        {
            // Uses the same temp file name as the purge list, so it overwrites that list, and
            // writes one line per kept version with its suffix.
            string path = Path.GetTempPath() + "\\purge_list.txt";
            File.Delete(path);
            using (StreamWriter outputFile = new StreamWriter(path, false))
            {
                foreach (string fname in reversionList.Keys)
                    foreach (var version in reversionList[fname])
                        outputFile.WriteLine(fname + (version != -1 ? "." + version.ToString() : ""));
            }
            Process.Start("notepad.exe", path);
        }
        private void Reset_config_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.Reset();
        }

        /// <summary>
        /// Expands bottom-up: children are handled first, then each node that has children expands
        /// its whole subtree.
        /// </summary>
        private void show_all_rec(ItemCollection item)
        {
            foreach (TreeViewItem i in item)
            {
                if (i.Items.Count > 0)
                {
                    this.show_all_rec(i.Items);
                    i.ExpandSubtree();
                }
            }
        }
        
        /// <summary>
        /// Collapses this node and, recursively, every descendant that has children; leaves are not
        /// visited.
        /// </summary>
        static void CollapseRecursive(TreeViewItem item)
        {
            if(item.IsExpanded)
                item.IsExpanded = false;
            if (item.Items.Count > 0)
            {
                foreach (TreeViewItem i in item.Items)
                {
                    if(i.Items.Count > 0)
                    {
                        CollapseRecursive(i);
                    }
                }
            }
        }
        /// <summary>
        /// Expands the whole tree from its single root node.
        /// </summary>
        private void show_all_Click(object sender, RoutedEventArgs e)
        {
            if (!folder_tv.Items.IsEmpty)
                ((TreeViewItem)folder_tv.Items[0]).ExpandSubtree();
        }
        private void show_none_Click(object sender, RoutedEventArgs e)
        {
            
            if (!folder_tv.Items.IsEmpty)
                CollapseRecursive((TreeViewItem)folder_tv.Items[0]);
        }

        /// <summary>
        /// The target file is created before the null check, so a missing resource still leaves an
        /// empty file behind.
        /// </summary>
        public void WriteResourceToFile(string resourceName, string fileName)
        {
            using (var resource = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                using (var file = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                {
                    if (resource == null)
                    {
                        MessageBox.Show("Didn't find help file in Purge.");
                    }
                    else
                        resource.CopyTo(file);
                }
            }
        }
        private void Show_Help_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Console.WriteLine("Show Help");

                var filename = Path.GetTempPath() + "\\GENIUS TOOLS Purge Utility.pdf";
                Byte[] byteArray;
                // Only "de-de", compared case-insensitively, selects the German PDF; any other
                // language gets the English one.
                if (Properties.Settings.Default.language.ToLower() == "de-de")
                {
                    byteArray = Properties.Resources.GENIUS_TOOLS_Purge_DE;
                }
                else 
                {
                    byteArray = Properties.Resources.GENIUS_TOOLS_Purge_EN;
                }

                if (System.IO.File.Exists(filename)) System.IO.File.Delete(filename);
                System.IO.File.WriteAllBytes(filename, byteArray);
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(filename);
                if (fileInfo.Exists)
                {
                    // Starting a file path opens it with the program associated with PDF files.
                    System.Diagnostics.Process.Start(filename);
                }
                else
                {
                    MessageBox.Show("Help file Is in Progress.. ");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void Show_Info_Click(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("Show Info");
            var cwin = new About();
            cwin.hideAcceptBtn();
            cwin.ShowDialog();
        }
        /// <summary>
        /// Changes the UI culture and replaces this window with a new one on the same folder, so
        /// the constructor reloads the localized texts; the setting is not saved here.
        /// </summary>
        private void lang_de_Click(object sender, RoutedEventArgs e)
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
            Properties.Settings.Default.language = "de-DE";
            var mWin = new MainWindow(new string[] { folder_tb.Text });
            Close();
            mWin.Show();
        }
        private void lang_en_Click(object sender, RoutedEventArgs e)
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
            Properties.Settings.Default.language = "en";
            var mWin = new MainWindow(new string[] { folder_tb.Text });
            Close();
            mWin.Show();
        }

        private void folder_tb_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Renew_Click(sender, e);
            }
        }

        /// <summary>
        /// Deletes only the purge list and renames the kept versions; the delete list stays
        /// untouched.
        /// </summary>
        private void onlyPurge_Click(object sender, RoutedEventArgs e)
        {
            int del = 0, delf = 0, mv = 0, mvf = 0;
            deleteFiles(ref del, ref delf, purgeList_purge);
            purgeFiles(ref mv, ref mvf);
            if ((bool)show_finish_dialog.IsChecked)
                MessageBox.Show(Properties.Resources.PurgeDeleteFinish.Replace("$del$", del.ToString()).Replace("$delf$", delf.ToString()).Replace("$mv$", mv.ToString()).Replace("$mvf$", mvf.ToString()), Properties.Resources.Information);
            Renew_Click(sender, e);
        }

        /// <summary>
        /// Deletes only the delete list, with no renaming, so mv and mvf stay 0 in the summary.
        /// </summary>
        private void onlyDelete_Click(object sender, RoutedEventArgs e)
        {
            int del = 0, delf = 0, mv = 0, mvf = 0;
            deleteFiles(ref del, ref delf, purgeList_delete);
            if ((bool)show_finish_dialog.IsChecked)
                MessageBox.Show(Properties.Resources.PurgeDeleteFinish.Replace("$del$", del.ToString()).Replace("$delf$", delf.ToString()).Replace("$mv$", mv.ToString()).Replace("$mvf$", mvf.ToString()), Properties.Resources.Information);
            Renew_Click(sender, e);
        }

        /// <summary>
        /// A new window is needed because the constructor is what applies the theme.
        /// </summary>
        private void layout_black_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.Layout = "black";
            var mWin = new MainWindow(new string[] { folder_tb.Text });
            Close();
            mWin.Show();
        }

        private void layout_blue_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.Layout = "blue";
            var mWin = new MainWindow(new string[] { folder_tb.Text });
            Close();
            mWin.Show();
        }

        /// <summary>
        /// Provides a textbox input window with return value.
        /// </summary>
        /// <param name="title">The text displayed in the title bar of the input window.</param>
        /// <param name="promptText">The text displayed to the left of the textbox.</param>
        /// <param name="value">The value containing the entered text.</param>
        /// <returns>The result from the input window as a DialogResult.</returns>
        public static System.Windows.Forms.DialogResult InputBox(string title, string promptText, ref string value)
        {
            // Builds a modal WinForms dialog in code; Enter and Esc map to OK and Cancel through
            // AcceptButton and CancelButton.
            System.Windows.Forms.Form form = new System.Windows.Forms.Form();
            System.Windows.Forms.Label label = new System.Windows.Forms.Label();
            System.Windows.Forms.TextBox textBox = new System.Windows.Forms.TextBox();
            System.Windows.Forms.Button buttonOk = new System.Windows.Forms.Button();
            System.Windows.Forms.Button buttonCancel = new System.Windows.Forms.Button();

            form.Text = title;
            label.Text = promptText;
            textBox.Text = value;

            buttonOk.Text = GENIUS_TOOLS_Purge.Properties.Resources.OK;
            buttonCancel.Text = GENIUS_TOOLS_Purge.Properties.Resources.Cancel;
            buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;

            label.SetBounds(9, 20, 372, 13);
            textBox.SetBounds(12, 36, 372, 20);
            buttonOk.SetBounds(228, 72, 75, 23);
            buttonCancel.SetBounds(309, 72, 75, 23);
            label.AutoSize = true;
            textBox.Anchor |= System.Windows.Forms.AnchorStyles.Right;
            buttonOk.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            buttonCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;

            form.ClientSize = new System.Drawing.Size(396, 107);
            form.Controls.AddRange(new System.Windows.Forms.Control[] { label, textBox, buttonOk, buttonCancel });
            // The width is at least 300 pixels, or wider when the label needs more room.
            form.ClientSize = new System.Drawing.Size(Math.Max(300, label.Right + 10), form.ClientSize.Height);
            form.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            form.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            form.AcceptButton = buttonOk;
            form.CancelButton = buttonCancel;

            System.Windows.Forms.DialogResult dialogResult = form.ShowDialog();
            // value is updated even on Cancel, so callers must check the returned result.
            value = textBox.Text;
            return dialogResult;
        }

        private void change_auto_exclude_directories_Click(object sender, RoutedEventArgs e)
        {
            // The new value reaches excludedir_list only when a window is next constructed,
            // because the list is filled only in the constructor.
            string value = Properties.Settings.Default.exclude_dirs;
            if (InputBox(Properties.Resources.ExcludedFolders, Properties.Resources.FoldersCommaSeperator, ref value) == System.Windows.Forms.DialogResult.OK)
            {
                Properties.Settings.Default.exclude_dirs = value;
            }
        }

        private void number_of_versions_Checked(object sender, RoutedEventArgs e)
        {
            refreshOptions(sender, e);
        }

        private void number_of_days_Checked(object sender, RoutedEventArgs e)
        {
            refreshOptions(sender, e);
        }

        /// <summary>
        /// Enables the rename options only in keep-by-count mode with a keep value of exactly "1";
        /// otherwise it forces "keep current" and then rescans. A text such as "01" or " 1" does
        /// not count as "1".
        /// </summary>
        private void refreshOptions(object sender, RoutedEventArgs e)
        {
            if (folder_subfolder_cb == null)
                return;
            if (show_all_tb == null)
                return;
            if (show_grouped_tb == null)
                return;
            if (show_delete_candidates_tb == null)
                return;
            if (keep_version_tb == null)
                return;
            if (keep_days_tb == null)
                return;
            if (search_for_Updates == null)
                return;
            if ((bool)number_of_versions.IsChecked && keep_version_tb.Text == "1")
            {
                set_version_to_rb.IsEnabled = true;
                delete_version_ending.IsEnabled = true;
            }
            else
            {
                set_version_to_rb.IsEnabled = false;
                delete_version_ending.IsEnabled = false;
                keep_current_rb.IsChecked = true;
            }
            Renew_Click(sender, e);
        }

        private void keep_version_tb_TextChanged(object sender, TextChangedEventArgs e)
        {
            refreshOptions(sender, e);
        }

        private void keep_days_tb_TextChanged(object sender, TextChangedEventArgs e)
        {
            refreshOptions(sender, e);
        }
        #endregion



        //#####################################################################################################################################################
        public class SizeModifierConverter : IValueConverter
        {
            /// <summary>
            /// Adds the numeric parameter to the numeric value, so a value of 100 with parameter
            /// "-20" gives 80.0; if either does not parse with the culture's rules, the value is
            /// returned unchanged.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                double ans;
                if (double.TryParse(value.ToString(), out ans))
                {
                    double para = 0;
                    if (double.TryParse(parameter.ToString(), out para))
                    {
                        return ans + para;
                    }
                }
                return value;
            }
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return value;
            }
        }

        //#####################################################################################################################################################
        public class UpdateWorker
        {
            /// <summary>
            /// Sends the running version to the update server, compares it with the version it
            /// returns, and shows UpdateAvailable on this STA thread when that version is newer.
            /// </summary>
            public void DoWork()
            {
                
                string id = "";
                bool new_available = false;

                // The id is the concatenated hardware addresses of all network interfaces, each
                // followed by a dot, skipping empty ones and the one excluded value.
                NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
                foreach (NetworkInterface netInterface in networkInterfaces)
                {
                    PhysicalAddress address = netInterface.GetPhysicalAddress();
                    if (address.ToString() != "00000000000000E0" && address.ToString() != "") 
                        id += address.ToString() + ".";
                }

                { // check for update from server
                    // Disposed in the finally block whether or not the request succeeds.
                    WebClient myWebClient = new WebClient();
                    try
                    {
                        var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;


                        // Any network or parse failure lands in the catch below and is treated as
                        // "no update".
                        byte[] response = myWebClient.DownloadData("http://updates.example/purgeUpdate.php?id=" + id + "&version=" + version.Major.ToString() + "." + version.Minor.ToString() + "." + version.Build.ToString() + "." + version.Revision.ToString());
                        string responseString = Encoding.UTF8.GetString(response);
                        Console.WriteLine(responseString);
                        var version_parts = responseString.Split('.');
                        // 1.55.7.255
                        int num;
                        if (version_parts.Length >= 4 && Int32.TryParse(version_parts[0], out num) && version.Major == num)
                        {
                            if (Int32.TryParse(version_parts[1], out num))
                            {
                                if (version.Minor == num)
                                {
                                    if (Int32.TryParse(version_parts[2], out num))
                                    {
                                        if (version.Build == num)
                                        {
                                            if (Int32.TryParse(version_parts[3], out num))
                                            {
                                                if (version.Revision < num)
                                                {
                                                    new_available = true;
                                                }
                                            }
                                            else
                                            {
                                                if (version.Build < num)
                                                {
                                                    new_available = true;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (version.Minor < num)
                                        {
                                            new_available = true;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (version.Major < num)
                                {
                                    new_available = true;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                    finally
                    {
                        myWebClient.Dispose();
                    }

                    if (new_available)
                    {
                        Console.WriteLine("Found new version");
                        var cwin = new UpdateAvailable();
                        // ShowDialog runs on this thread, which is why the caller made it STA.
                        cwin.ShowDialog();
                        
                    }
                    else
                    {
                        Console.WriteLine("No new version available");
                    }
                }
            }
        }
    }
}
