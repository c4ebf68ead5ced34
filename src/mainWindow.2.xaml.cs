using System.ComponentModel;
using System.Reflection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Windows.Data;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Net;
using System.Collections.Specialized;
using System.Threading;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace GENIUS_TOOLS_Purge
{
    public partial class MainWindow : Window
    {

        int prt = 0;
        int asm = 0;
        int drw = 0;
        int mfg = 0;
        int frm = 0;
        int sec = 0;
        int dgm = 0;
        int lay = 0;
        int xch = 0;
        int gph = 0;
        int tbl = 0;
        int sym = 0;

        int txt = 0;
        int igs = 0;
        int inf = 0;
        int dat = 0;
        int fst = 0;
        int bom = 0;
        int tst = 0;
        int m_p = 0;
        int log = 0;

        int glob_nr = 0;
        int folder_count = 0;
        int file_count = 0;

        List<string> purgeList_delete = new List<string>();
        List<string> purgeList_purge = new List<string>();
        Dictionary<string, List<int>> reversionList = new Dictionary<string, List<int>>();

        List<string> excludedir_list = new List<string>();

        public double Title_DoubleClickTimeout { get; set; }
        public DateTime Title_LastClick { get; set; }

        DateTime scrollnow = DateTime.MinValue;

        BackgroundWorker worker = new BackgroundWorker();

        public MainWindow(string[] args)
        {

            //theme wählen
            ResourceDictionary rd = new ResourceDictionary();

            // Removing the known theme dictionaries before adding the one named by the Layout
            // setting is meant to keep one theme active. The Layout value must match a file name
            // in Styles.
            rd.Source = new Uri("Styles\\blue.xaml", UriKind.Relative);
            Application.Current.Resources.MergedDictionaries.Remove(rd);

            rd.Source = new Uri("Styles\\black.xaml", UriKind.Relative);
            Application.Current.Resources.MergedDictionaries.Remove(rd);

            rd.Source = new Uri("Styles\\" + Properties.Settings.Default.Layout + ".xaml", UriKind.Relative);
            Application.Current.Resources.MergedDictionaries.Add(rd);

            //present schon anzeigen
            InitializeComponent();

            //Schnelles Ausklappen durch Doppelklick auf Titel
            Title_DoubleClickTimeout = 200;
            Title_LastClick = DateTime.Now;

            //Version info in Titel einfügen
            Headline.Content = Headline.Content + " " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
            // The window is shown before the license and update dialogs so they have a visible
            // owner on screen.
            Show();

            //Notwendiges Setup
            bool setup_and_startup = false;
            if (!Properties.Settings.Default.accepted_license)
            {
                // The accept file counts as acceptance when the setting is missing, for example
                // after a settings reset.
                if (!File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\INNEO\GENIUS_TOOLS_Purge_accept.txt"))
                {
                    About about_dialog = new About();
                    about_dialog.setCallback(this);
                    about_dialog.ShowDialog();
                    // The About dialog sets the setting through its callback. If it is still false
                    // after the dialog closes, the window closes.
                    if (!Properties.Settings.Default.accepted_license)
                    {
                        Close();
                    }
                }
                else
                {
                    Properties.Settings.Default.accepted_license = true;
                    Properties.Settings.Default.Save();
                    setup_and_startup = true;
                }
            }
            else
            {
                setup_and_startup = true;
            }

            if (setup_and_startup)
            {
                string filepath_exe = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\INNEO\GENIUS_TOOLS_Purge.exe";
                string filepath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\INNEO\GENIUS_TOOLS_Purge_version.txt";
                if (File.Exists(filepath_exe))
                {
                    // "00" never equals a four-part version string, so a missing version file
                    // always triggers the dialog.
                    string LoadedText = "00";
                    if (File.Exists(filepath))
                    {
                        LoadedText = File.ReadAllLines(filepath)[0];
                    }
                    Version version = Assembly.GetExecutingAssembly().GetName().Version;
                    // This is built the same way as in Install_RMB, so the two strings compare
                    // equal for the same build.
                    string current_version = version.Major + "." + version.Minor + "." + version.Build + "." + version.Revision;
                    if (LoadedText != current_version)
                    {
                        UpdateContext update_context = new UpdateContext();
                        update_context.setCallback(this);
                        update_context.ShowDialog();
                    }
                }
            }

            //Update suche im Hintergrund
            if (Properties.Settings.Default.search_for_Updates)
            {
                Thread thread = new Thread(new UpdateWorker().DoWork);

                // STA is required because DoWork may open a WPF dialog on this thread.
                // IsBackground lets the process exit while the check is still running.
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
            }

            //Auto ignore ordner vorbereiten
            try
            {
                // The setting is a comma-separated list of folders. If it is null, Split throws
                // and the list stays empty.
                excludedir_list.AddRange(Properties.Settings.Default.exclude_dirs.Split(','));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            //Beim ersten Start einen Ordner laden
            if (args.Length == 0)
            {
                string folder = System.IO.Path.GetTempPath();
                fillFolder(folder, (bool)folder_subfolder_cb.IsChecked);
            }
            else
            {
                string input_folder = args[0];
                // This repairs the drive-root case from the context menu. C:" loses the quote here
                // and then gains the backslash below, giving "C:\".
                if(input_folder.EndsWith("\""))
                {
                    input_folder = input_folder.Substring(0, input_folder.Length-1);
                }
                // A bare "C:" would mean the current directory on that drive, not its root.
                if(input_folder.EndsWith(":"))
                {
                    input_folder += @"\";
                }

                fillFolder(input_folder, (bool)folder_subfolder_cb.IsChecked);
            }
        }

        //Fenster verschieben oder maximieren
        private void Drag_Mouse_Down(object sender, System.Windows.RoutedEventArgs e)
        {
            // A second click within the 200 ms timeout counts as a double click and toggles
            // maximized. Otherwise the click starts a window drag.
            if (Title_LastClick.AddMilliseconds(Title_DoubleClickTimeout) > DateTime.Now)
            {
                if (this.WindowState == WindowState.Maximized)
                    this.WindowState = WindowState.Normal;
                else
                    this.WindowState = WindowState.Maximized;
            }
            else
            {
                this.DragMove();
            }
            // This is set after handling, so a third quick click counts as another double click.
            Title_LastClick = DateTime.Now;
        }

        //Fenster schließen
        private void Close_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }

        int addTreeFolder(ref TreeViewItem tv_folder, string folder, ref Dictionary<string, string> images, bool submenus, int deep)
        {
            //Schneller weitergehen wenn ordner ignoriert werden soll
            if (excludedir_list.Contains(folder.ToLower()))
            {
                return 0;
            }

            int candid = 0; //Anzahl der Dateien die weg können

            try
            {
                //ordner
                foreach (string d in new List<string>(Directory.EnumerateDirectories(folder)))
                {
                    folder_count++;

                    //externe Dateien behandeln (fehlerursprung $RECYCLE.BIN)
                    if (!d.ToLower().Contains("$recycle.bin") && !d.StartsWith("."))
                    {
                        TreeViewItem d_treeview = new TreeViewItem();

                        //Image
                        StackPanel sp_header = buildSP(d.Substring(d.LastIndexOf('\\') + 1), images["gt_directory"], System.Windows.Media.Colors.Black);

                        //Anfügen
                        d_treeview.Header = sp_header;

                        //systemweit eindeutig
                        d_treeview.Name = "node" + glob_nr++;

                        if (submenus)
                        {
                            //Unterlisten hinzufügen + zählen
                            int count = addTreeFolder(ref d_treeview, d, ref images, submenus, deep + 1);
                            // -1 is an error marker that stops the whole scan and leads
                            // fillFolder2 to show "Error". Nothing shown here returns -1, so it
                            // only passes through from a deeper call.
                            if (count == -1)
                            {
                                return count;
                            }
                            candid += count;
                        }

                        // candid also includes earlier sibling folders. In the candidates-only
                        // view, a folder is added once any folder processed before it at this
                        // level had candidates.
                        if (candid > 0 || !(bool)show_delete_candidates_tb.IsChecked)
                        {
                            tv_folder.Items.Add(d_treeview);
                        }
                    }
                }

                //dateien zusammenführen je gleichem filenamen aber verschiedenen Endungen (zahlen)
                List<string> raw_files = new List<string>(Directory.EnumerateFiles(folder));

                Dictionary<string, List<int>> files = new Dictionary<string, List<int>>();

                foreach (string f in raw_files)
                {
                    file_count++;

                    int number;
                    string temp_f = f.Substring(f.LastIndexOf('\\') + 1);
                    // Names without any dot are never added to the dictionary, so they never
                    // appear in the tree or in any list.
                    if (temp_f.Split(new char[] { '.' }).Length > 1)
                    {
                        // A numeric last segment is a version number and is stripped for grouping.
                        // "part.prt.3" becomes key "part.prt" with number 3. "part.prt" stays
                        // "part.prt" with -1, so both land in one group.
                        if (Int32.TryParse(temp_f.Substring(temp_f.LastIndexOf('.') + 1), out number))
                        {
                            temp_f = temp_f.Substring(0, temp_f.LastIndexOf('.'));
                        }
                        else
                        {
                            number = -1;
                        }
                        if (files.ContainsKey(temp_f))
                        {
                            files[temp_f].Add(number);
                        }
                        else
                        {
                            files.Add(temp_f, new List<int>() { number });
                        }
                    }
                }
                raw_files.Clear();

                //Datein hinzufügen + Zählen
                foreach (string f in files.Keys)
                {
                    candid += buildFileRep(folder, tv_folder, f, files[f], images);
                }
            }
            catch (System.UnauthorizedAccessException uae)
            {
                Console.WriteLine(uae.Message);
            }
            catch (System.IO.PathTooLongException pt1)
            {
                Console.WriteLine(pt1.Message);
            }
            catch (System.ArgumentException ae)
            {
                Console.WriteLine(ae.Message);
            }
            catch (System.IO.DirectoryNotFoundException dnf)
            {
                Console.WriteLine(dnf.Message);
                // A path of one character, such as "C", is retried once as "C:\". Other missing
                // paths are reported to the user.
                if (folder.Length == 1) //Bugfix for C:
                {
                    this.addTreeFolder(ref tv_folder, folder + ":\\", ref images, submenus, deep);
                }
                else
                {
                    MessageBox.Show(Properties.Resources.pathNotPossible + folder, Properties.Resources.Information);
                }
            }

            return candid;
        }

        void addPurge(ref int candid, ref int dt, string folder, string filename, int version)
        {
            candid++;
            // The counter uses the extension of the grouped name, so "part.prt.3" counts as prt.
            raiseCount(filename.Substring(filename.LastIndexOf('.') + 1).ToLower());
            if (dt == 1) //purge
            {
                // Entries with version -1 get no ending, which restores the exact file name on
                // disk.
                purgeList_purge.Add(folder + @"\" + filename + (version != -1 ? "." + version : ""));
            }
            else //delete
            {
                purgeList_delete.Add(folder + @"\" + filename + (version != -1 ? "." + version : ""));
            }
        }

        void addReversion(string folder, string filename, int version)
        {
            // The key is the path without version. Each kept version number of that name is
            // collected under it for renaming.
            if (reversionList.ContainsKey(folder + @"\" + filename))
            {
                reversionList[folder + @"\" + filename].Add(version);
            }
            else
            {
                reversionList.Add(folder + @"\" + filename, new List<int>() { version });
            }
        }

        int buildFileRep(string folder, TreeViewItem tv_folder, string filename, List<int> versions, Dictionary<string, string> images)
        {
            // An unnumbered file is stored as -1, so after sorting it comes first and is treated
            // as the oldest version. Keep-versions and keep-days rules therefore remove it before
            // any numbered sibling.
            versions.Sort(); //sortieren falls mehrere Versionen da sind

            StackPanel sp_header;               //aussehen in der Liste
            string filetype = filename.Substring(filename.LastIndexOf('.') + 1);
            string icon;

            if (images.ContainsKey(filetype))   //welches icon?
            {
                icon = images[filetype];
            }
            else
            {
                icon = images["gt_file"];
            }

            int candid = 0;

            //Prüfen ob versionen löschwürdig sind
            DateTime date1 = DateTime.Now.Date;

            if ((bool)show_grouped_tb.IsChecked)
            {
                if (versions.Count == 1 && versions[0] == -1) //keine Versionen da
                {
                    TreeViewItem tvi = new TreeViewItem();

                    Color color = System.Windows.Media.Colors.Black;
                    // A file without versions can only be deleted (dt 2). Purge types keep their
                    // single file here.
                    if (deleteFiletype(filename) == 2)
                    {
                        color = System.Windows.Media.Colors.Red;
                        raiseCount(filename.Substring(filename.LastIndexOf('.') + 1).ToLower());
                        candid++;

                        //zu löschende Datei merken
                        purgeList_delete.Add(folder + @"\" + filename);
                    }

                    sp_header = buildSP(filename, icon, color);

                    tvi.Header = sp_header;
                    tvi.Name = "node" + glob_nr++;

                    //TreeView-Liste
                    tv_folder.Items.Add(tvi);
                }
                else
                {
                    TreeViewItem main_tvi = new TreeViewItem();

                    int count_red = 0;
                    for (int i = 0; i < versions.Count; i++)
                    {
                        TreeViewItem sub_tvi = new TreeViewItem();

                        Color color = System.Windows.Media.Colors.Black;

                        int dt = deleteFiletype(filename);
                        // A version is marked red (to go) in three cases: its type is on the
                        // delete list (dt 2), or it is a purge type (dt 1) and is not among the
                        // newest kept versions, or it is a purge type older than the allowed days.
                        // Versions are sorted ascending, so index i counts from the oldest. With
                        // versions 1,2,3,4 and keep 2, the check is 4-2-i > 0, so i 0 and 1
                        // (versions 1 and 2) go and versions 3 and 4 stay. The days check never
                        // marks the last, highest version, because Count-1-i is 0 there. With keep
                        // days 7, a file created 10 days ago gives -10 < -7 and is marked.
                        if (dt != 2 &&
                           !((bool)number_of_versions.IsChecked &&
                            dt == 1 &&
                            versions.Count - int.Parse(keep_version_tb.Text) - i > 0
                            ) &&
                           !((bool)number_of_days.IsChecked &&
                            dt == 1 &&
                            versions.Count - 1 - i > 0 &&
                            (System.IO.File.GetCreationTime(folder + "/" + filename + (versions[i] != -1 ? "." + versions[i] : "")).Date.Subtract(date1).TotalDays < -int.Parse(keep_days_tb.Text))
                           )
                           )
                        {
                            //keine Löschung
                            if (dt == 1)
                            {
                                //pseudo löschen
                                addReversion(folder, filename, versions[i]);
                            }
                        }
                        else
                        {
                            color = System.Windows.Media.Colors.Red;
                            count_red++;
                            this.addPurge(ref candid, ref dt, folder, filename, versions[i]);
                        }

                        sp_header = buildSP(filename + (versions[i] != -1 ? "." + versions[i] : ""), icon, color);

                        sub_tvi.Header = sp_header;
                        sub_tvi.Name = "node" + glob_nr++;

                        main_tvi.Items.Add(sub_tvi);
                    }

                    // The group header shows marked versions over total, for example
                    // "part.prt(2/4)", and turns red when any are marked.
                    sp_header = buildSP(filename + "(" + count_red + "/" + versions.Count + ")", icon, count_red > 0 ? System.Windows.Media.Colors.Red : System.Windows.Media.Colors.Black);

                    main_tvi.Header = sp_header;
                    main_tvi.Name = "node" + glob_nr++;

                    tv_folder.Items.Add(main_tvi);
                }
            }
            else
            {
                for (int i = 0; i < versions.Count; i++)
                {
                    TreeViewItem tvi = new TreeViewItem();

                    Color color = System.Windows.Media.Colors.Black;

                    int dt = deleteFiletype(filename);
                    // This is the same three-way rule as in the grouped view, so both views must
                    // produce the same purge and reversion lists. With keep 1 and versions 5,6,7,
                    // only i 2 (version 7) is kept, because 3-1-i > 0 holds for i 0 and 1.
                    if (dt != 2 &&
                       !((bool)number_of_versions.IsChecked &&
                        dt == 1 &&
                        versions.Count - int.Parse(keep_version_tb.Text) - i > 0
                        ) &&
                       !((bool)number_of_days.IsChecked &&
                        dt == 1 &&
                        versions.Count - 1 - i > 0 &&
                        (System.IO.File.GetCreationTime(folder + "/" + filename + (versions[i] != -1 ? "." + versions[i] : "")).Date.Subtract(date1).TotalDays < -int.Parse(keep_days_tb.Text))
                    )
                    )
                    {
                        //keine Löschung
                        if (dt == 1)
                        {
                            //pseudo löschen
                            addReversion(folder, filename, versions[i]);
                            if (!(bool)show_delete_candidates_tb.IsChecked)
                            {
                                sp_header = buildSP(filename + (versions[i] != -1 ? "." + versions[i] : ""), icon, color);

                                tvi.Header = sp_header;
                                tvi.Name = "node" + glob_nr++;

                                tv_folder.Items.Add(tvi);
                            }
                        }
                        else
                        {
                            // Non-purge files are shown only in the "All" view, and are never
                            // added to a list.
                            if (!(bool)show_delete_candidates_tb.IsChecked)
                            {
                                sp_header = buildSP(filename + (versions[i] != -1 ? "." + versions[i] : ""), icon, color);

                                tvi.Header = sp_header;
                                tvi.Name = "node" + glob_nr++;

                                tv_folder.Items.Add(tvi);
                            }
                        }
                    }
                    else
                    {
                        color = System.Windows.Media.Colors.Red;
                        this.addPurge(ref candid, ref dt, folder, filename, versions[i]);

                        sp_header = buildSP(filename + (versions[i] != -1 ? "." + versions[i] : ""), icon, color);

                        tvi.Header = sp_header;
                        tvi.Name = "node" + glob_nr++;

                        tv_folder.Items.Add(tvi);
                    }
                }
            }
            return candid;
        }

        void raiseCount(string p)
        {
            switch (p)
            {
                case "prt":
                    prt++;
                    break;
                case "asm":
                    asm++;
                    break;
                case "drw":
                    drw++;
                    break;
                case "mfg":
                    mfg++;
                    break;
                case "frm":
                    frm++;
                    break;
                case "sec":
                    sec++;
                    break;
                case "dgm":
                    dgm++;
                    break;
                case "lay":
                    lay++;
                    break;
                case "gph":
                    gph++;
                    break;
                case "tbl":
                    tbl++;
                    break;
                case "sym":
                    sym++;
                    break;
                case "xch":
                    xch++;
                    break;
                case "txt":
                    txt++;
                    break;
                case "igs":
                    igs++;
                    break;
                case "inf":
                    inf++;
                    break;
                case "dat":
                    dat++;
                    break;
                case "fst":
                    fst++;
                    break;
                case "bom":
                    bom++;
                    break;
                case "tst":
                    tst++;
                    break;
                case "m_p":
                    m_p++;
                    break;
                case "log":
                    log++;
                    break;
                default:
                    break;
            }
        }

        //String wildcard to regex: https://stackoverflow.com/questions/30299671/matching-strings-with-wildcard
        public static string WildcardToRegex(string pattern)
        {
            // This is anchored at both ends so the whole name must match. "*.prt.*" becomes
            // "^.*\.prt\..*$", which matches "a.prt.12".
            return "^" + Regex.Escape(pattern).
            Replace(@"\*", ".*").
            Replace(@"\?", ".") + "$";
        }

        /// <summary>
        /// Returns 0 for no action, 1 for purge (keep versions, remove old ones) and 2 for delete
        /// (remove every version). Built-in checkboxes are checked first, then the purge text list,
        /// then the delete list. If a type matches both text lists, it is purged.
        /// </summary>
        int deleteFiletype(string filename)
        {
            if (filename.LastIndexOf('.') == -1)
            {
                return 0;
            }
            string filetype = filename.Substring(filename.LastIndexOf('.') + 1).ToLower();
            switch (filetype)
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


            //liste vom user: purge
            if (ext_to_purge_tb.Text.Length > 0)
            {
                string[] list_filetypes_forpurge = ext_to_purge_tb.Text.Split(',');
                foreach (string filetype_forpurge in list_filetypes_forpurge)
                {
                    // Entries containing a dot are patterns matched against the whole file name.
                    // Entries without a dot are compared with the extension only,
                    // case-insensitively. The text is split on commas only, so " prt" with a
                    // leading space never equals "prt".
                    if (filetype_forpurge.Contains("."))
                    {
                        string temp_pattern = filetype_forpurge;
                        // "/.../" is taken as a raw regular expression with the slashes removed.
                        // Anything else is a wildcard converted by WildcardToRegex.
                        if(temp_pattern.StartsWith("/") && temp_pattern.EndsWith("/") && temp_pattern.Length>=2)
                        {
                            temp_pattern = temp_pattern.Substring(1, temp_pattern.Length - 2);
                        }
                        else
                        {
                            temp_pattern = MainWindow.WildcardToRegex(temp_pattern);
                        }
                            
                        // A malformed user regex throws from Regex.Match. It is only logged, so
                        // that entry is simply ignored.
                        try
                        {
                            Match match = Regex.Match(filename, temp_pattern);
                            if (match.Success)
                            {
                                return 1;
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }
                    }
                    else if (filetype == filetype_forpurge.ToLower())
                    {
                        return 1;
                    }
                }
            }
            //liste vom user: löschen
            if (ext_to_delete_tb.Text.Length > 0)
            {
                string[] list_filetypes_fordelete = ext_to_delete_tb.Text.Split(',');
                foreach (string filetype_fordelete in list_filetypes_fordelete)
                {
                    // This follows the same rules as the purge list above, but a match here means
                    // delete.
                    if (filetype_fordelete.Contains("."))
                    {
                        string temp_pattern = filetype_fordelete;
                        if (temp_pattern.StartsWith("/") && temp_pattern.EndsWith("/") && temp_pattern.Length >= 2)
                        {
                            temp_pattern = temp_pattern.Substring(1, temp_pattern.Length - 2);
                        }
                        else
                        {
                            temp_pattern = MainWindow.WildcardToRegex(temp_pattern);
                        }

                        try
                        {
                            Match match = Regex.Match(filename, temp_pattern);
                            if (match.Success)
                            {
                                return 2;
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                        }
                    }
                    else if (filetype == filetype_fordelete.ToLower())
                    {
                        return 2;
                    }
                }
            }
            return 0;
        }

        StackPanel buildSP(string fname, string image, System.Windows.Media.Color color)
        {
            StackPanel sp = new StackPanel();
            sp.Orientation = Orientation.Horizontal;

            //icon
            Image img = new Image();
            img.Source = new BitmapImage(new Uri(image, UriKind.RelativeOrAbsolute));
            sp.Children.Add(img);

            //Text
            TextBlock text = new TextBlock();
            text.Foreground = new SolidColorBrush(color);
            text.Text = fname;
            text.Margin = new Thickness(5, 5, 0, 2);
            sp.Children.Add(text);

            //Background
            sp.Background = new SolidColorBrush(Colors.White); // -> für schnelle MouseDown events

            //StackPanel ausgeben
            return sp;
        }

        List<string> collectExpandedNodes(ItemCollection Nodes)
        {
            List<string> collection = new List<string>();

            foreach (TreeViewItem Node in Nodes)
            {
                if (Node.IsExpanded)
                    collection.Add(Node.Name);
                if (Node.Items.Count > 0)
                    collection.AddRange(collectExpandedNodes(Node.Items));
            }

            return collection;
        }

        public static void ClearSelection(TreeView treeView)
        {
            if (treeView != null)
            {
                ClearSelection(treeView.Items, treeView.ItemContainerGenerator);
            }
        }

        private static void ClearSelection(ItemCollection collection, ItemContainerGenerator generator)
        {
            if ((collection != null) && (generator != null))
            {
                for (int i = 0; i < collection.Count; i++)
                {
                    // Containers exist only for items already generated, for example ones expanded
                    // and shown. Others return null and are skipped with their children.
                    TreeViewItem treeViewItem = generator.ContainerFromIndex(i) as TreeViewItem;
                    if (treeViewItem != null)
                    {
                        // clear items (recursive)
                        ClearSelection(treeViewItem.Items, treeViewItem.ItemContainerGenerator);

                        // clear selection
                        treeViewItem.IsSelected = false;
                    }
                }
            }
        }

        public void fillFolder2(string folder, bool submenus = false)
        {
            //tb
            folder_tb.Text = folder;

            // Paths starting with "::" are shell namespace identifiers, not file system paths, so
            // they cannot be enumerated.
            if (folder.StartsWith("::"))
            {
                MessageBox.Show(Properties.Resources.pathNotPossible + folder, Properties.Resources.Information);
                return;
            }

            //vorhandene icons
            glob_nr = 0;
            folder_count = 0;
            file_count = 0;
            Dictionary<string, string> icons = new Dictionary<string, string>()
            {
                {"gt_directory", "/GENIUS_TOOLS_Purge;component/Images/folder.png"},
                {"gt_file", "/GENIUS_TOOLS_Purge;component/Images/file.png"},
                {"asm", "/GENIUS_TOOLS_Purge;component/Images/asm.png"},
                {"dgm", "/GENIUS_TOOLS_Purge;component/Images/dgm.png"},
                {"drw", "/GENIUS_TOOLS_Purge;component/Images/drw.png"},
                {"frm", "/GENIUS_TOOLS_Purge;component/Images/frm.png"},
                {"lay", "/GENIUS_TOOLS_Purge;component/Images/lay.png"},
                {"mfg", "/GENIUS_TOOLS_Purge;component/Images/mfg.png"},
                {"prt", "/GENIUS_TOOLS_Purge;component/Images/prt.png"},
                {"sec", "/GENIUS_TOOLS_Purge;component/Images/sec.png"},
                {"gph", "/GENIUS_TOOLS_Purge;component/Images/gph.png"},
                {"tbl", "/GENIUS_TOOLS_Purge;component/Images/tbl.png"},
                {"sym", "/GENIUS_TOOLS_Purge;component/Images/sym.png"},
                {"xch", "/GENIUS_TOOLS_Purge;component/Images/xch.png"}
            };

            //Neuer Oberbodenlistenknoten
            TreeViewItem tv_folder = new TreeViewItem();

            try
            {
                //Image
                StackPanel sp_header = buildSP(folder, icons["gt_directory"], System.Windows.Media.Colors.Black);

                //Anfügen
                tv_folder.Header = sp_header;

                //Aufraeum
                resetCounter();
                purgeList_purge.Clear();
                purgeList_delete.Clear();
                reversionList.Clear();

                //rekursive Metode diesem knoten alle Unterknoten hinzufügen, welche jetzt gelöchscht wrden sollen
                int candid = addTreeFolder(ref tv_folder, folder, ref icons, submenus, 0);

                if (candid == -1)
                {
                    this.candid_lbl.Content = "Error";
                    return;
                }

                this.candid_lbl.Content = "" + candid;

                //Zähler anzeigen
                setCounterLabels();

                //alte Einträge löschen
                for (int i = folder_tv.Items.Count - 1; i > 0; i--)
                {
                    folder_tv.Items.RemoveAt(i);
                }
                folder_tv.Items.Clear();



                //Renew GUI
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(delegate { }));

                tv_folder.ExpandSubtree(); //expand rec: https://stackoverflow.com/questions/25639287/c-sharp-expand-and-collapse-every-node-in-treeview

                //scroll Deadline timer
                scrollnow = DateTime.Now;

                //letztenendes den Listenknoten dem Tree hinzufügen
                folder_tv.Items.Add(tv_folder);

                //Redraw visual layer out of context
                this.Dispatcher.BeginInvoke(new Action(delegate {
                    //scroll to folder
                    if (!folder_tv.Items.IsEmpty)
                    {
                        var item = (TreeViewItem)folder_tv.Items.GetItemAt(0);
                        if (item != null)
                        {
                            item.BringIntoView();
                        }
                    }

                    //loading banner out
                    folder_block.Visibility = Visibility.Hidden;

                }), DispatcherPriority.ContextIdle, null);

            }
            catch (Exception ex)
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
            }
        }

        private void fillFolder(string folder, bool submenus = false)
        {
            //anzeige
            folder_block.Visibility = Visibility.Visible;

            // The scan runs at ContextIdle priority, so the "Loading..." overlay set just above is
            // rendered before the UI thread blocks on the folder walk.
            this.Dispatcher.BeginInvoke(new Action(delegate {
                fillFolder2(folder, submenus);

            }), DispatcherPriority.ContextIdle, null);
        }

        private void myScrollViewer_ScrollChanged(object obj, ScrollChangedEventArgs args)
        {
            scrollnow = DateTime.Now;
        }

        TreeViewItem FindNodeByName(ItemCollection NodesCollection, string Name)
        {
            TreeViewItem returnitem = null;
            // Search is depth-first, and the first match in tree order is returned.
            foreach (TreeViewItem tvi in NodesCollection)
            {
                if (tvi.Name == Name)
                {
                    returnitem = tvi;
                }
                else if (tvi.Items.Count > 0)
                {
                    returnitem = FindNodeByName(tvi.Items, Name);
                }

                if (returnitem != null)
                    return returnitem;
            }

            return returnitem;
        }

        void setCounterLabels()
        {
            this.prt_lbl.Content = "prt (" + prt + ")";
            this.asm_lbl.Content = "asm (" + asm + ")";
            this.drw_lbl.Content = "drw (" + drw + ")";
            this.mfg_lbl.Content = "mfg (" + mfg + ")";
            this.frm_lbl.Content = "frm (" + frm + ")";
            this.sec_lbl.Content = "sec (" + sec + ")";
            this.dgm_lbl.Content = "dgm (" + dgm + ")";
            this.lay_lbl.Content = "lay (" + lay + ")";
            this.gph_lbl.Content = "gph (" + gph + ")";
            this.tbl_lbl.Content = "tbl (" + tbl + ")";
            this.sym_lbl.Content = "sym (" + sym + ")";
            this.xch_lbl.Content = "xch (" + xch + ")";

            this.txt_lbl.Content = "txt (" + txt + ")";
            this.igs_lbl.Content = "igs (" + igs + ")";
            this.inf_lbl.Content = "inf (" + inf + ")";
            this.dat_lbl.Content = "dat (" + dat + ")";
            this.fst_lbl.Content = "fst (" + fst + ")";
            this.bom_lbl.Content = "bom (" + bom + ")";
            this.tst_lbl.Content = "tst (" + tst + ")";
            this.m_p_lbl.Content = "m_p (" + m_p + ")";
            this.log_lbl.Content = "log (" + log + ")";
        }

        void resetCounter()
        {
            prt = asm = drw = mfg = frm = sec = dgm = lay = gph = tbl = sym = xch = 0;
            txt = igs = inf = dat = fst = bom = tst = m_p = log = 0;
        }

        //Neuladen + counter-Container reset
        private void Renew_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            //Aufmachschutz:
            if (this.folder_subfolder_cb == null)
            {
                return;
            }
            if (this.show_all_tb == null)
            {
                return;
            }
            if (this.show_grouped_tb == null)
            {
                return;
            }
            if (this.show_delete_candidates_tb == null)
            {
                return;
            }
            if (this.keep_version_tb == null)
            {
                return;
            }
            if (this.keep_days_tb == null)
            {
                return;
            }

            //gültige zahlen eingegeben?
            int try_int;
            // Both number fields are parsed with int.Parse during the scan, so a rescan only
            // starts when both parse.
            if (!Int32.TryParse(keep_version_tb.Text, out try_int))
            {
                MessageBox.Show(Properties.Resources.KeepVersionNoNumber, Properties.Resources.Information);
                return;
            }
            if (!Int32.TryParse(keep_days_tb.Text, out try_int))
            {
                MessageBox.Show(Properties.Resources.KeepDaysNoNumber, Properties.Resources.Information);
                return;
            }

            fillFolder(folder_tb.Text, (bool)folder_subfolder_cb.IsChecked);
        }

        //Install RMB by UI
        public void Install_RMB_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Install_RMB(false, false);
        }

        //Install RMB
        public void Install_RMB(bool push_install, bool writeVersion)
        {
            //earlier versions: Nächste beiden Zeilen sind zum Updaten auf Version 5.1.99 nötig
            string filetypeSubKey = @"Software\Classes\Folder\shell\gt_purge";
            string command = @"Software\Classes\Folder\shell\gt_purge\command";
            bool removed_earlier_versions_reg = false; //das soll zur Meldung an den Nutzer genutzt werden

            try
            {
                //Remove subfolders if present
                Microsoft.Win32.RegistryKey runProgram = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(command);
                // The context-menu entry acts as a toggle. If the keys exist they are removed, and
                // unless push_install is set the method stops there as an uninstall.
                if (runProgram != null)
                {
                    runProgram.Close();
                    // DeleteSubKey fails on a key that has subkeys, so "command" must be removed
                    // before its parent.
                    Microsoft.Win32.Registry.CurrentUser.DeleteSubKey(command);
                    removed_earlier_versions_reg = true;
                }
                runProgram = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(filetypeSubKey);
                if (runProgram != null)
                {
                    runProgram.Close();
                    Microsoft.Win32.Registry.CurrentUser.DeleteSubKey(filetypeSubKey);
                    removed_earlier_versions_reg = true;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.ToString());
            }

            if (removed_earlier_versions_reg && !push_install)
            {
                MessageBox.Show(this, Properties.Resources.UninstalledFromRMBMenu);
                return;
            }

            //Nächste beiden Zeilen sind für neue Versionen
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\INNEO\";
            string filepath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\INNEO\GENIUS_TOOLS_Purge.exe";
            // CodeBase is a URI, so its "file:" prefix is stripped below. FriendlyName supplies
            // the exe name of the running program.
            string filepath_copy = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase), System.AppDomain.CurrentDomain.FriendlyName);

            filepath = filepath.Replace("file:\\", "");
            filepath_copy = filepath_copy.Replace("file:\\", "");
            // With no drive colon in the second position, the path is taken as a network share and
            // gets its leading "\\" back.
            if (filepath_copy.ElementAt(1) != ':')
            {
                filepath_copy = "\\\\" + filepath_copy;
            }

            try
            {
                //kopiere Programm in Programmverzeichnis
                try
                {
                    Directory.CreateDirectory(folder);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }

                // The exe is copied into the user's application data folder. The context menu then
                // points at that copy, not at wherever the program was started from.
                System.IO.File.Copy(filepath_copy, filepath, true);

                //regedit by code
                Microsoft.Win32.RegistryKey filetypeKey = null;
                Microsoft.Win32.RegistryKey commandKey = null;
                try
                {
                    filetypeKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(filetypeSubKey);
                    if (filetypeKey != null)
                    {
                        filetypeKey.SetValue("", "GENIUS TOOLS Purge");
                        filetypeKey.SetValue("Icon", filepath + ",0");
                    }

                    commandKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(command);
                    if (commandKey != null)
                    {
                        // Explorer substitutes the chosen folder for %1, and the program gets it
                        // as args[0]. For a drive root "C:\" the quoted "\"" is read as an escaped
                        // quote, so the argument arrives as C:" and the constructor repairs it.
                        commandKey.SetValue("", "\"" + filepath + "\" \"%1\"");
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
                    //Eingabe Zwischenspeicher freigeben
                    if (filetypeKey != null)
                    {
                        filetypeKey.Close();
                    }
                    if (commandKey != null)
                    {
                        commandKey.Close();
                    }
                }

                //Lizenzakzeptanz seperat speichern
                string filepath2 = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\INNEO\GENIUS_TOOLS_Purge_accept.txt";
                // This marker file lets the license check in the constructor pass even after the
                // settings were reset.
                if (!File.Exists(filepath2))
                {
                    File.Create(filepath2);
                }

                //GENIUS_TOOLS_Purge_version.txt seperat speichern
                if (writeVersion)
                {
                    string filepath3 = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\INNEO\GENIUS_TOOLS_Purge_version.txt";
                    Version version = Assembly.GetExecutingAssembly().GetName().Version;
                    string current_version = version.Major + "." + version.Minor + "." + version.Build + "." + version.Revision;
                    File.WriteAllText(filepath3, current_version);
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("Failure at the installation on the RMB. \nTry to write " + filepath_copy + " to " + filepath, Properties.Resources.Information);
                MessageBox.Show(e.Message, Properties.Resources.Information);
                return;
            }
        }

        private void deleteFiles(ref int del, ref int delf, List<string> purgeList)
        {
            foreach (string file_name in purgeList)
            {
                try
                {
                    // The menu check is read for each file, so one run uses one mode throughout.
                    if ((bool)del_is_move_to_trash.IsChecked)
                    {
                        SHFILEOPSTRUCT dfos = new SHFILEOPSTRUCT
                        {
                            wFunc = FileOperationType.FO_DELETE,
                            pFrom = file_name + "\0" + "\0",
                            fFlags = FileOperationFlags.FOF_NOCONFIRMATION |
                                     FileOperationFlags.FOF_ALLOWUNDO |
                                     FileOperationFlags.FOF_WANTNUKEWARNING
                        };

                        // A nonzero return is a failure and counts in delf. No exception is thrown
                        // for it.
                        if (SHFileOperation(ref dfos) == 0)
                        {
                            del++;
                        }
                        else
                        {
                            delf++;
                        }
                    }
                    else
                    {
                        //löschen
                        File.Delete(file_name);
                        del++;
                    }
                }
                catch (Exception)
                {
                    delf++;
                }
            }
        }

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        private static extern int SHFileOperation(ref SHFILEOPSTRUCT FileOp);

        /// <summary>
        /// The layout and Auto charset must match the native structure so that the strings marshal
        /// as the wide strings the Unicode entry point expects.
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
            public Boolean fAnyOperationsAborted;
            public IntPtr hNameMappings;
            public string lpszProgressTitle;
        }
        public enum FileOperationType : uint
        {
            FO_MOVE = 0x0001,
            FO_COPY = 0x0002,
            FO_DELETE = 0x0003,
            FO_RENAME = 0x0004
        }

        [Flags]
        public enum FileOperationFlags : ushort
        {
            FOF_SILENT = 0x0004,
            FOF_NOCONFIRMATION = 0x0010,
            FOF_ALLOWUNDO = 0x0040,
            FOF_SIMPLEPROGRESS = 0x0100,
            FOF_NOERRORUI = 0x0400,
            FOF_WANTNUKEWARNING = 0x4000,
        }

        private void purgeFiles(ref int mv, ref int mvf)
        {
            //pseudo lösch aufräumen
            if ((bool)keep_current_rb.IsChecked)
            {
            }
            else
            {
                foreach (string name in reversionList.Keys)
                {
                    foreach (int version in reversionList[name])
                    {
                        if ((bool)set_version_to_rb.IsChecked) //nach bestimmten version benennen
                        {
                            string before = name + (version != -1 ? "." + version : "");
                            // Every kept version of a name is moved to the same target. The option
                            // is only enabled while "keep versions" is 1 (see refreshOptions),
                            // which leaves one kept version per name.
                            string next = name + "." + this.set_version_to_number_tb.Text;

                            if (before != next)
                            {
                                try
                                {
                                    File.Move(before, next);
                                    mv++;
                                }
                                catch (Exception)
                                {
                                    mvf++;
                                }
                            }
                            // This skips the branch below, so only one rename mode applies per
                            // version.
                            continue;
                        }
                        else if ((bool)delete_version_ending.IsChecked) //alle versionsendungen löschen
                        {
                            string before = name + (version != -1 ? "." + version : "");
                            // Dropping the ending turns "part.prt.7" into "part.prt". An
                            // unnumbered entry has before == next and is skipped, not counted.
                            string next = name;
                            if (before != next)
                            {
                                try
                                {
                                    File.Move(before, next);
                                    mv++;
                                }
                                catch (Exception)
                                {
                                    mvf++;
                                }
                            }
                        }
                    }

                }
            }
        }

        private void Purge_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            //Zähler und logfile
            int del = 0, delf = 0, mv = 0, mvf = 0;

            //PurgeList löschen
            deleteFiles(ref del, ref delf, purgeList_delete);
            // Deletions run before renaming, so the old numbered versions are gone before a kept
            // file is moved onto a name such as ".1". Reversing the order would make File.Move
            // fail on names that still exist.
            deleteFiles(ref del, ref delf, purgeList_purge);

            //pseudo lösch aufräumen
            purgeFiles(ref mv, ref mvf);

            //Dialog zur Rückmeldung des Purge Vorganges
            if ((bool)this.show_finish_dialog.IsChecked)
            {
                MessageBox.Show(Properties.Resources.PurgeDeleteFinish
                    .Replace("$del$", "" + del)
                    .Replace("$delf$", "" + delf)
                    .Replace("$mv$", "" + mv)
                    .Replace("$mvf$", "" + mvf),
                    Properties.Resources.Information
                    );
            }

            // The purge and reversion lists describe files that may now be gone or renamed.
            // Rescanning rebuilds them, so a second click does not act on stale paths.
            Renew_Click(sender, e);
        }

        private void select_new_folder(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dch = new System.Windows.Forms.FolderBrowserDialog();
            dch.Description = Properties.Resources.PleaseChooseFolder;
            dch.SelectedPath = folder_tb.Text;

            if (dch.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                fillFolder(dch.SelectedPath, (bool)folder_subfolder_cb.IsChecked);
            }
        }

        private void Save_Configuration_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.Save();
            MessageBox.Show(Properties.Resources.configurationSaved + @" C:\Users\<Username>\AppData\Local\GALRORA\", Properties.Resources.Information);
        }

        private void Save_purge_list_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The temp path already ends with a separator, so the result has a doubled backslash,
            // which Windows accepts.
            string temp_file = System.IO.Path.GetTempPath() + "\\purge_list.txt"; //ohne Deskriptor dreht Edge durch
            File.Delete(temp_file);
            File.WriteAllLines(temp_file, purgeList_delete);
            File.AppendAllLines(temp_file, purgeList_purge);
            System.Diagnostics.Process.Start("notepad.exe", temp_file);
        }

        private void Save_reversion_list_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // This uses the same file as the purge list, so each view overwrites the other.
            string temp_file = System.IO.Path.GetTempPath() + "\\purge_list.txt"; //ohne Deskriptor dreht Edge durch
            File.Delete(temp_file);

            using (StreamWriter writer = new StreamWriter(temp_file, false))
            {
                foreach (string name in reversionList.Keys)
                {
                    foreach (int version in reversionList[name])
                    {
                        writer.WriteLine(name + (version != -1 ? "." + version : ""));
                    }
                }
                writer.Close();
            }
            System.Diagnostics.Process.Start("notepad.exe", temp_file);
        }

        private void Reset_config_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Reset restores defaults in memory and in the stored user settings. Controls bound to
            // them change only after a reload.
            Properties.Settings.Default.Reset();
        }

        private void show_all_rec(ItemCollection item)
        {
            foreach (TreeViewItem tvi in item)
            {
                if (tvi.Items.Count > 0)
                {
                    show_all_rec(tvi.Items);
                    tvi.ExpandSubtree();
                }
            }
        }

        static void CollapseRecursive(TreeViewItem item)
        {
            if (item.IsExpanded)
                item.IsExpanded = false;

            if (item.Items.Count > 0)
            {
                foreach (TreeViewItem i in item.Items)
                {
                    if (i.Items.Count > 0)
                        CollapseRecursive(i);
                }
            }
        }

        private void show_all_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            ((TreeViewItem)folder_tv.Items[0]).ExpandSubtree();
        }

        void show_none_Click(object sender, RoutedEventArgs e)
        {
            CollapseRecursive(((TreeViewItem)folder_tv.Items.GetItemAt(0)));
        }

        public void WriteResourceToFile(string resourceName, string fileName)
        {
            using (var resource = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                using (var file = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                {
                    if (resource != null)
                    {
                        resource.CopyTo(file);
                    }
                    else
                    {
                        MessageBox.Show("Didn't find help file in Purge.");
                    }
                }
            }
        }

        private void Show_Help_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                Console.WriteLine("Show Help");

                string pathTempFile = System.IO.Path.GetTempPath() + "\\GENIUS TOOLS Purge Utility.pdf";

                byte[] helpFile;
                // The German help file is chosen only for exactly "de-de". Any other language,
                // including the "en" set by the menu, gets English.
                if (Properties.Settings.Default.language.ToLower() == "de-de")
                {
                    helpFile = Properties.Resources.GENIUS_TOOLS_Purge_DE;
                }
                else
                {
                    helpFile = Properties.Resources.GENIUS_TOOLS_Purge_EN;
                }

                if (File.Exists(pathTempFile))
                {
                    File.Delete(pathTempFile);
                }
                File.WriteAllBytes(pathTempFile, helpFile);

                if (new FileInfo(pathTempFile).Exists)
                {
                    System.Diagnostics.Process.Start(pathTempFile);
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

        private void Show_Info_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Console.WriteLine("Show Info");
            About about_dialog = new About();
            about_dialog.hideAcceptBtn();
            about_dialog.ShowDialog();
        }

        //Sprache deutsch:
        private void lang_de_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The culture is set before the new window is built, so its resources load in the
            // chosen language. The current folder is passed as args[0] so the new window rescans
            // it.
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("de-DE");
            Properties.Settings.Default.language = "de-DE";
            MainWindow new_main_window = new MainWindow(new string[] { this.folder_tb.Text });
            this.Close();
            new_main_window.Show();
        }

        //Sprache englisch:
        private void lang_en_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en");
            Properties.Settings.Default.language = "en";
            MainWindow new_main_window = new MainWindow(new string[] { this.folder_tb.Text });
            this.Close();
            new_main_window.Show();
        }

        //Graphisches Zeug
        public class SizeModifierConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                double width;
                // Adds the numeric parameter to the bound value, so 100 with "-20" gives 80.
                // Values that do not parse are passed through unchanged.
                if (double.TryParse(value.ToString(), out width))
                {
                    double modifier = 0;
                    if (double.TryParse(parameter.ToString(), out modifier))
                    {
                        return width + modifier;
                    }
                }
                return value;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return value;
            }
        }

        private void folder_tb_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                fillFolder(folder_tb.Text, (bool)folder_subfolder_cb.IsChecked);
            }
        }

        private void onlyPurge_Click(object sender, RoutedEventArgs e)
        {
            //Zähler und logfile
            int del = 0, delf = 0, mv = 0, mvf = 0;

            //PurgeList löschen
            deleteFiles(ref del, ref delf, purgeList_purge);

            //pseudo lösch aufräumen
            purgeFiles(ref mv, ref mvf);

            //Dialog zur Rückmeldung des Purge Vorganges
            if ((bool)this.show_finish_dialog.IsChecked)
            {
                MessageBox.Show(Properties.Resources.PurgeDeleteFinish
                    .Replace("$del$", "" + del)
                    .Replace("$delf$", "" + delf)
                    .Replace("$mv$", "" + mv)
                    .Replace("$mvf$", "" + mvf),
                    Properties.Resources.Information
                    );
            }

            Renew_Click(sender, e);
        }

        private void onlyDelete_Click(object sender, RoutedEventArgs e)
        {
            //Zähler und logfile
            int del = 0, delf = 0, mv = 0, mvf = 0;

            //PurgeList löschen
            deleteFiles(ref del, ref delf, purgeList_delete);

            //Dialog zur Rückmeldung des Purge Vorganges
            if ((bool)this.show_finish_dialog.IsChecked)
            {
                MessageBox.Show(Properties.Resources.PurgeDeleteFinish
                    .Replace("$del$", "" + del)
                    .Replace("$delf$", "" + delf)
                    .Replace("$mv$", "" + mv)
                    .Replace("$mvf$", "" + mvf),
                    Properties.Resources.Information
                    );
            }

            this.Renew_Click(sender, e);
        }

        private void layout_black_Click(object sender, RoutedEventArgs e)
        {
            //theme wählen
            Properties.Settings.Default.Layout = "black";

            MainWindow new_main_window = new MainWindow(new string[] { this.folder_tb.Text });
            this.Close();
            new_main_window.Show();
        }

        private void layout_blue_Click(object sender, RoutedEventArgs e)
        {
            //theme wählen
            Properties.Settings.Default.Layout = "blue";

            MainWindow new_main_window = new MainWindow(new string[] { this.folder_tb.Text });
            this.Close();
            new_main_window.Show();
        }

        public static System.Windows.Forms.DialogResult InputBox(string title, string promptText, ref string value)
        {
            System.Windows.Forms.Form form = new System.Windows.Forms.Form();
            System.Windows.Forms.Label label = new System.Windows.Forms.Label();
            System.Windows.Forms.TextBox textBox = new System.Windows.Forms.TextBox();
            System.Windows.Forms.Button buttonOk = new System.Windows.Forms.Button();
            System.Windows.Forms.Button buttonCancel = new System.Windows.Forms.Button();

            form.Text = title;
            label.Text = promptText;
            textBox.Text = value;
            buttonOk.Text = Properties.Resources.OK;
            buttonCancel.Text = Properties.Resources.Cancel;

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
            // The form is widened to fit a long prompt, but it is never narrower than 300.
            form.ClientSize = new System.Drawing.Size(Math.Max(300, label.Right + 10), form.ClientSize.Height);
            form.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            form.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            form.AcceptButton = buttonOk;
            form.CancelButton = buttonCancel;

            System.Windows.Forms.DialogResult dialogResult = form.ShowDialog();
            // The text is copied back even on Cancel, so callers must check the result before
            // using it.
            value = textBox.Text;
            return dialogResult;
        }

        private void change_auto_exclude_directories_Click(object sender, RoutedEventArgs e)
        {
            string input = Properties.Settings.Default.exclude_dirs;
            if (MainWindow.InputBox(Properties.Resources.ExcludedFolders, Properties.Resources.FoldersCommaSeperator, ref input) == System.Windows.Forms.DialogResult.OK)
            {
                Properties.Settings.Default.exclude_dirs = input;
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

        private void refreshOptions(object sender, RoutedEventArgs e)
        {
            //Aufmachschutz:
            if (this.folder_subfolder_cb == null)
            {
                return;
            }
            if (this.show_all_tb == null)
            {
                return;
            }
            if (this.show_grouped_tb == null)
            {
                return;
            }
            if (this.show_delete_candidates_tb == null)
            {
                return;
            }
            if (this.keep_version_tb == null)
            {
                return;
            }
            if (this.keep_days_tb == null)
            {
                return;
            }
            // This is the last control declared in the menu that the check relies on. A null here
            // means initialization is still running.
            if (this.search_for_Updates == null)
            {
                return;
            }

            // Renaming all kept versions to one name only makes sense with a single kept version.
            // Any other setting forces "keep current" so purgeFiles does nothing.
            if ((bool)number_of_versions.IsChecked && this.keep_version_tb.Text == "1")
            {
                this.set_version_to_rb.IsEnabled = true;
                this.delete_version_ending.IsEnabled = true;
            }
            else
            {
                this.set_version_to_rb.IsEnabled = false;
                this.delete_version_ending.IsEnabled = false;
                this.keep_current_rb.IsChecked = true;
            }

            Renew_Click(sender, e); //GUI Aktualisieren
        }

        private void keep_version_tb_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            refreshOptions(sender, e);
        }

        private void keep_days_tb_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            refreshOptions(sender, e);
        }
        private void set_version_to_number_tb_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            Int32 number;
            // The text is appended as the new version ending in purgeFiles, so it should be a
            // non-negative number.
            if (Int32.TryParse(this.set_version_to_number_tb.Text, out number) && number >= 0)
            {
                set_version_to_number_tb.Background = new SolidColorBrush(Colors.White);
            }
            else
            {
                set_version_to_number_tb.Background = new SolidColorBrush(Colors.LightSalmon);
            }
        }

        private void keep_days_tb_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            Int32 number;
            // Negative days are flagged because the age check negates this value.
            if (Int32.TryParse(this.keep_days_tb.Text, out number) && number >= 0)
            {
                keep_days_tb.Background = new SolidColorBrush(Colors.White);
            }
            else
            {
                keep_days_tb.Background = new SolidColorBrush(Colors.LightSalmon);
            }
        }

        private void keep_version_tb_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            Int32 number;
            // At least one version must be kept, because 0 would mark every version of a purge
            // type. Only valid input triggers a rescan.
            if (Int32.TryParse(this.keep_version_tb.Text, out number) && number >= 1)
            {
                keep_version_tb.Background = new SolidColorBrush(Colors.White);
                refreshOptions(sender, e);
            }
            else
            {
                keep_version_tb.Background = new SolidColorBrush(Colors.LightSalmon);
            }
        }

        /// <summary>
        /// Runs once on a background thread at startup. It only shows a dialog when the server's
        /// four-part version reply is judged newer.
        /// </summary>
        public class UpdateWorker
        {
            public void DoWork()
            {
                string id = "";
                bool newer_version_available = false;
                foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    PhysicalAddress address = nic.GetPhysicalAddress();
                    if (address.ToString() != "00000000000000E0" && address.ToString() != "")
                    {
                        id += address.ToString() + ".";
                    }
                }
                try
                {
                    Version version = Assembly.GetExecutingAssembly().GetName().Version;

                    WebClient client = new WebClient();
                    NameValueCollection post_data = new NameValueCollection()
                        {
                            { "id", id },
                            { "version", version.Major + "." + version.Minor + "." + version.Build+ "." + version.Revision }
                        };
                    byte[] data = client.DownloadData("http://update.example/purgeUpdate.php?id=" + id + "&version=" + version.Major + "." + version.Minor + "." + version.Build + "."+ version.Revision);

                    string converted_data = System.Text.Encoding.UTF8.GetString(data);
                    Console.WriteLine(converted_data);

                    // The reply is expected as "major.minor.build.revision". Shorter replies never
                    // count as newer.
                    string[] v = converted_data.Split(new char[] { '.' });

                    int ct;

                    //quick and dirty
                    if (v.Length >= 4 &&
                        Int32.TryParse(v[0], out ct) && version.Major == ct)
                    {
                        if (Int32.TryParse(v[1], out ct))
                        {
                            if (version.Minor == ct)
                            {
                                if (Int32.TryParse(v[2], out ct))
                                {
                                    if (version.Build == ct)
                                    {
                                        if (Int32.TryParse(v[3], out ct))
                                        {
                                            if (version.Revision < ct)
                                            {
                                                newer_version_available = true;
                                            }
                                        }
                                        else if (version.Build < ct)
                                        {
                                            newer_version_available = true;
                                        }
                                    }
                                }
                                else if (version.Minor < ct)
                                {
                                    newer_version_available = true;
                                }
                            }
                        }
                        else if (version.Major < ct)
                        {
                            newer_version_available = true;
                        }
                    }

                    client.Dispose();
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }

                if (newer_version_available)
                {
                    Console.WriteLine("Found new version");
                    UpdateAvailable updateAvailable = new UpdateAvailable();
                    updateAvailable.ShowDialog();
                }
                else
                {
                    Console.WriteLine("No new version available");
                }
            }
        }
    }
}
