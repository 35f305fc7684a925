/*
 * A WPF window that checks one CSV extract. The user picks a file, runs the selected rule sets
 * against it, and then can export a copy with identifiers blanked or an Excel error report. On
 * startup it reads app settings and makes sure a rules folder exists under My Documents,
 * downloading and unzipping the rules archive if it is missing. It then compares the local rules
 * with the server copy and builds a checkbox list from the rule folders. A run reads the FIPS code
 * CSV and the extract on a background task, loads both into SQL Server, and hands the checked rule
 * folders to RulesEngine.ProcessRules. Every handler disables all controls first, and
 * SetButtonVisibility re-enables them from runState. csvData and rulesResults are shared by run,
 * export and report, so export and report rely on a completed run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using NLog;
using RSA911EditCheckerLib;
using Microsoft.Win32;

using OfficeOpenXml;
using System.Deployment.Application;

namespace RSA911EditChecker
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private string myDocumentsRoot;

        /// <summary>
        /// Built as My Documents plus the rules root constant, which ends with a backslash, so
        /// subfolder names are appended directly, e.g. RSARulesRoot + "RSA Edit Checks".
        /// </summary>
        private string RSARulesRoot;

        private const string RSAEditCheckerRulesRootFolder = @"\Northwind RSA-911 Edit Checker Rules\";
        private const string RSAEditChecks = "RSA Edit Checks";
        private const string RSAEditChecksCheckboxText = "Latest RSA Edit Checks";
        private const string RSAFirstRuleFile = "Element1.xml";

        /// <summary>
        /// Filled by ProcessFile with one row per unique issue; btnGenerate_Click re-sorts and
        /// rewrites it in place, so a second report works on the already sorted and cleaned table.
        /// </summary>
        private DataTable rulesResults = new DataTable();
        /// <summary>
        /// The extract as read plus an added "Row" column; btnExport_Click blanks identifier
        /// columns in this same table.
        /// </summary>
        DataTable csvData = new DataTable();
        DataTable csvFIPSCodeData = new DataTable();

        /// <summary>
        /// Passed by ref into the Files readers and set by ProcessFile; an empty value after a run
        /// is what lets btnRun_Click advance runState.
        /// </summary>
        private string errorMessage;

        /// <summary>
        /// One checkbox entry: TheText is shown to the user, while TheValue is the rule folder name
        /// used to build the rules path, to name the worksheet and to match the "Edit Type" column
        /// of the results.
        /// </summary>
        public class BoolStringClass
        {

            public string TheText { get; set; }
            public string TheValue { get; set; }
            public bool Checked { get; set; }

        }

        /// <summary>
        /// Stays null when the rules folder did not exist at startup, which btnRun_Click tests
        /// before running.
        /// </summary>
        public ObservableCollection<BoolStringClass> TheList { get; set; }

        /// <summary>
        /// Three stages that gate the controls: no file picked yet, a file picked, and a run that
        /// ended with an empty errorMessage.
        /// </summary>
        enum RunState
        {
            BrowseForExtract,
            ExtractFileSelected,
            RunCompletedSuccessfully
        };
        RunState runState;

        /// <summary>
        /// Positions in rulesResults removed when building a report: index 4 is dropped for the
        /// full report and index 3 for the cleaned one; which columns these are depends on the
        /// table layout RulesEngine.ProcessRules builds.
        /// </summary>
        private int uniqueIdentifierColumnIndex = 3;
        private int rowIdentifierColumnIndex = 4;

        public MainWindow()
        {
            logger.Info("Starting RSA-911 Edit Checker: " + DateTime.Now.ToString());
            InitializeComponent();

            // Must come before the rules download and server check below, since both read
            // Files.RulesWebsiteURL set here.
            ReadAppSettings();
            
            // Exceptions on the UI thread then show a message, go to the event log and reset the
            // controls instead of ending the app.
            Dispatcher.UnhandledException += OnDispatcherUnhandledException;

            // Get the root My Documents folder on the local machine.
            myDocumentsRoot = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            RSARulesRoot = myDocumentsRoot + RSAEditCheckerRulesRootFolder;

            //If the rules folder doesn't exist, the ClickOnce deployment of the application just got installed now
            //So download the rules to the My Documents folder.
            if (!Directory.Exists(RSARulesRoot + RSAEditChecks))
            {
                // The download handler is called with a null sender, which suppresses its success
                // message; if the URL cannot be opened it only shows an error, and the rules
                // subfolder still doesn't exist.
                Directory.CreateDirectory(RSARulesRoot);
                btnDownloadRules_Click(null, null);
            }
            else
            {
                //Check if we have an rules version...
                RulesEngine.ReadFirstRule(RSARulesRoot + RSAEditChecks + "\\" + RSAFirstRuleFile);
            }
            // Runs even right after a fresh download, fetching the server rules into a separate
            // "Server" folder and comparing their modified date with the local one read just
            // above.
            CheckServerRulesVersion();

            // Builds nothing when the rules subfolder is missing, leaving TheList null.
            CreateCheckBoxList();


            runState = RunState.BrowseForExtract;
            SetButtonVisibility();
        }

        /// <summary>
        /// Copies four config values into static fields of Files and Sql; a missing key leaves its
        /// field null.
        /// </summary>
        private static void ReadAppSettings()
        {
            Files.RulesWebsiteURL = ConfigurationManager.AppSettings["RulesWebsiteURL"];
            Sql.SqlExpressInstance = ConfigurationManager.AppSettings["SqlExpressInstance"];
            Sql.SqlDatabaseName = ConfigurationManager.AppSettings["SqlDatabaseName"];
            Sql.SqlTableName = ConfigurationManager.AppSettings["SqlTableName"];
        }

        /// <summary>
        /// Only a confirmed dialog sets ExtractFileSelected; cancelling keeps the previous state,
        /// so after a completed run export and report stay enabled.
        /// </summary>
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            DisableAllButtons();
            lblResultSummary.Content = "";
            OpenFileDialog ofd = new OpenFileDialog();
            if (ofd.ShowDialog() == true)
            {
                string fileName = ofd.FileName;
                txtFileName.Text = fileName;
                runState = RunState.ExtractFileSelected;
            }
            SetButtonVisibility();
        }

        /// <summary>
        /// Blanks the unique identifier, SSN and date of birth columns, writes the header and every
        /// row joined by commas, and opens the file with its associated program.
        /// </summary>
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            DisableAllButtons();
            using (new WaitCursor())
            {
                // These changes are made to the shared csvData, so the values stay blank until the
                // next run reloads the file.
                for (int i = 0; i < csvData.Rows.Count; i++)
                {
                    csvData.Rows[i][Sql.elementUniqueIdentifierColumn] = "";
                    csvData.Rows[i][Sql.elementSSNColumn] = "";
                    csvData.Rows[i][Sql.elementDateofBirthColumn] = "";
                }
                List<string> lines = new List<string>();

                string[] columnNames = csvData.Columns.Cast<DataColumn>().
                    Select(column => column.ColumnName).
                    ToArray();
                var header = string.Join(",", columnNames);
                lines.Add(header);

                var valueLines = csvData.AsEnumerable()
                    .Select(row => string.Join(",", row.ItemArray));
                lines.AddRange(valueLines);

                try
                {
                    // A relative path, so the file lands in the process's current directory,
                    // replacing any earlier export of the same name.
                    StreamWriter sw = new StreamWriter("RSA-911 Edit Checker Secure Extract.csv");
                    foreach (string line in lines)
                    {
                        sw.WriteLine(line);
                    }
                    sw.Close();

                    Process.Start("RSA-911 Edit Checker Secure Extract.csv");

                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            SetButtonVisibility();
        }

        /// <summary>
        /// The checks run before any control is disabled, so these early returns leave the UI as it
        /// was.
        /// </summary>
        private async void btnRun_Click(object sender, RoutedEventArgs e)
        {
            if (TheList == null)
            {
                MessageBox.Show("No RSA Edit Checks found. Please try to download the rules again.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            List<BoolStringClass> CheckedList = (from item in TheList where item.Checked == true select item).ToList();
            if (CheckedList.Count == 0)
            {
                MessageBox.Show("Please select at least one RSA Edit Checks to run", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            DisableAllButtons();
            lblResultSummary.Content = "";
            using (new WaitCursor())
            {
                pbRun.Visibility = Visibility.Visible;
                pbRun.IsIndeterminate = true;
                // Awaiting lets the UI thread keep animating the progress bar while ProcessFile
                // works on the thread pool; the WaitCursor stays in place until the using block
                // ends after the await.
                lblResultSummary.Content = await ProcessFile(txtFileName.Text, chkboxHeaderRow.IsChecked.GetValueOrDefault(), chkboxShowAllErrors.IsChecked.GetValueOrDefault());
                pbRun.IsIndeterminate = false;
                pbRun.Visibility = Visibility.Hidden;

                // Any read or database-load failure leaves runState unchanged, so export and
                // report keep their previous availability.
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    MessageBox.Show(errorMessage + "\n");
                }
                else
                {
                    runState = RunState.RunCompletedSuccessfully;
                }
            }
            SetButtonVisibility();
        }
        /// <summary>
        /// Runs the whole pipeline inside Task.Run and returns the summary text, or an empty string
        /// when reading or loading failed. errorMessage is cleared first so an error from an
        /// earlier run doesn't block this one.
        /// </summary>
        private async Task<string> ProcessFile(string fileName, bool extractContainsHeaderRow, bool showAllErrors)
        {
            errorMessage = "";
            string result = "";
            await Task.Run(() =>
            {
                //Start the stopwatch
                Stopwatch stopWatch = Stopwatch.StartNew();

                // Read from a relative path with the header flag false.
                csvFIPSCodeData = Files.ReadFIPSCodeCsvFile("FIPSCodes.csv", false, ref errorMessage);
                
                //Now, read the csv file to check
                csvData = Files.ReadCsvFile(fileName, extractContainsHeaderRow, ref errorMessage);

                //Make sure we loaded a csv file
                if (string.IsNullOrEmpty(errorMessage))
                {
                    // Adds a 1-based "Row" column after the extract's own columns; the loop then
                    // sets each existing row's number itself, so the third data row gets 3
                    // whatever the column assigned.
                    DataColumn autoIncrement = csvData.Columns.Add("Row", typeof(System.Int32));
                    autoIncrement.AutoIncrement = true;
                    autoIncrement.AutoIncrementSeed = 1;
                    autoIncrement.AutoIncrementStep = 1;

                    for (int i = 0; i < csvData.Rows.Count; i++)
                    {
                        csvData.Rows[i]["Row"] = i + 1;
                    }

                    //Perform Database Operations
                    string sqlServerConnectionString = "Data Source=" + Sql.SqlExpressInstance + ";Initial Catalog=" +
                      Sql.SqlDatabaseName + ";Integrated Security=SSPI;" +
                      "Trusted_Connection=Yes;";

                    // Uses Windows integrated authentication against the instance and database
                    // named in the config.
                    using (SqlConnection connection = new SqlConnection(sqlServerConnectionString))
                    {
                        //Open a connection with the database
                        connection.Open();

                        //Load the csv data into sql server for storage
                        try { 
                            // Both the extract and the FIPS table go in; on failure errorMessage
                            // is set and the lambda returns, so result stays empty and no rules
                            // run.
                            Sql.InsertDataIntoSql(csvData, csvFIPSCodeData, connection);
                        }
                        catch (Exception e2)
                        {
                            errorMessage = "Could not load the extract into the database: " + e2.Message;
                            logger.Error(e2.Message);
                            WriteEvent(e2.Message);
                            return;
                        }

                        List<string> rulesPath = new List<string>();
                        // Reads TheList from the background thread; the Checked test inside the
                        // loop repeats this filter.
                        List<BoolStringClass> CheckedList = (from item in TheList where item.Checked == true select item).ToList();
                        foreach (BoolStringClass theItem in CheckedList)
                        {
                            if (theItem.Checked)
                            {
                                // TheValue is a folder name, so "RSA Edit Checks" gives
                                // RSARulesRoot + "RSA Edit Checks".
                                rulesPath.Add(RSARulesRoot + theItem.TheValue);
                            }
                        }

                        //Process the desired Rules
                        int totalEditChecks = 0;
                        int totalErrors = 0;
                        // The totals come back by ref; rulesResults holds unique issues while
                        // totalErrors counts every occurrence, and the summary shows both.
                        rulesResults = RulesEngine.ProcessRules(rulesPath, ref totalEditChecks, csvData, ref totalErrors, connection, showAllErrors);

                        stopWatch.Stop();
                        TimeSpan ts = stopWatch.Elapsed;

                        // Elapsed time is formatted as minutes and seconds, e.g. 83 seconds shows
                        // "01:23"; hours are not part of the format.
                        result = "* " + Sql.RetrieveSummaryTitle(connection) + "\n" +
                            "* Imported " + csvData.Rows.Count + " rows" + "\n" +
                            "* Ran a total of " + totalEditChecks + " edit checks" + "\n" +
                            "* Found " + rulesResults.Rows.Count + " unique issues and " + totalErrors + " total errors in the uploaded data" + "\n" +
                            "* " + "Total Processing Time " + ts.ToString(@"mm\:ss");
                        connection.Close();
                    }
                }
            });
            return result;
        }
        /// <summary>
        /// Sorts the results by element number, removes newlines from both error row columns and
        /// replaces commas in messages with spaces. It then writes one worksheet per checked rule
        /// set to an xlsx file in My Documents and opens it. The checkbox picks the full report
        /// with "Error Row" or the cleaned one with "Cleaned Error Row".
        /// </summary>
        private void btnGenerate_Click(object sender, RoutedEventArgs e)
        {
            DisableAllButtons();
            DataView dv = rulesResults.DefaultView;
            dv.Sort = "Element Number ASC";
            // ToTable on the sorted view fixes the order in a new table, and assigning it back
            // keeps that order for later reports.
            rulesResults = dv.ToTable();

            foreach (DataRow rulesDataRow in rulesResults.Rows)
            {
                rulesDataRow["Error Row"] = rulesDataRow["Error Row"].ToString().Replace("\n", "");
                rulesDataRow["Cleaned Error Row"] = rulesDataRow["Cleaned Error Row"].ToString().Replace("\n", "");
                rulesDataRow["Error Message"] = rulesDataRow["Error Message"].ToString().Replace(",", " ");
            }

            // Working on a copy means removing a column for this report leaves rulesResults whole
            // for the other kind.
            DataTable packageResults = rulesResults.Copy();

            string filename = "";
            if (chkboxGenerate.IsChecked.GetValueOrDefault())
            {
                filename = "RSA-911 Edit Checker Error Report.xlsx";
                packageResults.Columns.RemoveAt(rowIdentifierColumnIndex);
            }
            else
            {
                filename = "RSA-911 Edit Checker Error Report (Cleaned).xlsx";
                packageResults.Columns.RemoveAt(uniqueIdentifierColumnIndex);
            }
            try
            {
                filename = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), filename);

                FileInfo newFile = new FileInfo(filename);
                // Deleting first makes ExcelPackage start an empty workbook rather than open the
                // old one.
                if (File.Exists(filename))
                {
                    File.Delete(filename);
                }

                using (ExcelPackage pck = new ExcelPackage(newFile))
                {
                    List<BoolStringClass> CheckedList = (from item in TheList where item.Checked == true select item).ToList();

                    foreach (BoolStringClass theItem in CheckedList)
                    {
                        if (theItem.Checked)
                        {
                            // Every checked rule set gets a sheet named after its folder, left
                            // empty when it produced no rows.
                            var ws = pck.Workbook.Worksheets.Add(theItem.TheValue);

                            // Single quotes are doubled so a name such as "Team's Checks" becomes
                            // 'Team''s Checks' in the filter expression.
                            if (packageResults.Select("[Edit Type] = '" + theItem.TheValue.Replace("'", "''") + "'").Count() > 0)
                            {
                                if (chkboxGenerate.IsChecked.GetValueOrDefault())
                                {
                                    // Keeps four columns in this order and writes them with a
                                    // header row from A1.
                                    ws.Cells["A1"].LoadFromDataTable(packageResults.Select("[Edit Type] = '" + theItem.TheValue.Replace("'", "''") + "'").CopyToDataTable().DefaultView.ToTable(false, "Element Number", "Element Name", "Error Message", "Error Row"), true);
                                }
                                else
                                {
                                    ws.Cells["A1"].LoadFromDataTable(packageResults.Select("[Edit Type] = '" + theItem.TheValue.Replace("'", "''") + "'").CopyToDataTable().DefaultView.ToTable(false, "Element Number", "Element Name", "Error Message", "Cleaned Error Row"), true);

                                }

                                // Widths are in Excel character units, wider for the message and
                                // row text columns.
                                ws.Column(1).Width = 17;
                                ws.Column(2).Width = 35;
                                ws.Column(3).Width = 75;
                                ws.Column(4).Width = 75;


                            }

                        }
                    }


                    pck.Save();
                }
                Process.Start(filename);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "\n" + ex.Source);
            }

            SetButtonVisibility();

        }
        /// <summary>
        /// Called at the start of each action so nothing can be clicked while it runs;
        /// SetButtonVisibility turns controls back on afterwards.
        /// </summary>
        private void DisableAllButtons()
        {
            mnuFile.IsEnabled = false;
            btnBrowse.IsEnabled = false;
            btnExport.IsEnabled = false;
            chkboxHeaderRow.IsEnabled = false;
            btnRun.IsEnabled = false;
            btnGenerate.IsEnabled = false;
            chkboxGenerate.IsEnabled = false;
            chkboxShowAllErrors.IsEnabled = false;
        }

        /// <summary>
        /// Menu, browse and header-row checkbox are enabled in every state; ExtractFileSelected
        /// adds run and show-all-errors, and a completed run also adds export and both report
        /// controls.
        /// </summary>
        private void SetButtonVisibility()
        {
            DisableAllButtons();

            mnuFile.IsEnabled = true;
            btnBrowse.IsEnabled = true;
            chkboxHeaderRow.IsEnabled = true;
            switch (runState)
            {
                case RunState.BrowseForExtract:
                    break;
                case RunState.ExtractFileSelected:
                    btnRun.IsEnabled = true;
                    chkboxShowAllErrors.IsEnabled = true;
                    break;
                case RunState.RunCompletedSuccessfully:
                    btnExport.IsEnabled = true;
                    btnRun.IsEnabled = true;
                    btnGenerate.IsEnabled = true;
                    chkboxGenerate.IsEnabled = true;
                    chkboxShowAllErrors.IsEnabled = true;
                    break;
                default:
                    break;  // Unknown
            }
        }
        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            DisableAllButtons();
            Process.Start("https://www.reportchecker.example/resources/setup-guide/");
            SetButtonVisibility();
        }

        private void btnAbout_Click(object sender, RoutedEventArgs e)
        {
            DisableAllButtons();
            String about;
            // A ClickOnce install reports its deployment version; otherwise the assembly version
            // is shown.
            if (ApplicationDeployment.IsNetworkDeployed)
            {
                about = "RSA-911 Edit Checker Version: " + ApplicationDeployment.CurrentDeployment.CurrentVersion.ToString();
            }
            else
            {
                about = "RSA-911 Edit Checker Version: " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
            // RsaRulesVersion is read from the first rule file by RulesEngine.ReadFirstRule.
            about += String.Format("\nRSA-911 Edit Specification (for Latest): {0}", RulesXml.RsaRulesVersion);
            about += "\nVisit http://www.reportchecker.example/ for more information";
            MessageBox.Show(about);
            SetButtonVisibility();
        }
        private void btnLicense_Click(object sender, RoutedEventArgs e)
        {
            DisableAllButtons();
            Process.Start("http://unlicense.org/");
            SetButtonVisibility();
        }

        /// <summary>
        /// Treats any URL that opens as a readable stream as existing; any exception gives false.
        /// </summary>
        public bool RemoteFileExists(string url)
        {
            bool result = false;
            WebClient webClient = new WebClient();
            try
            {
                var stream = webClient.OpenRead(url);
                if (stream != null)
                {
                    result = true;
                }
                stream.Close();
            }
            catch
            {
                //1 of 2 possible exceptions.  1st, URL header is bad; 
                //2nd, not internet connection.
                result = false;
            }
            finally
            {
                webClient.Dispose();
            }

            return result;
        }
        /// <summary>
        /// Checks reachability first, then downloads the zip, extracts it over RSARulesRoot,
        /// deletes the zip and rereads the version from the first rule file.
        /// </summary>
        private void btnDownloadRules_Click(object sender, RoutedEventArgs e)
        {
            if (!RemoteFileExists(Files.RulesWebsiteURL))
            {
                MessageBox.Show(String.Format("The RSA Rules URL: {0} \nis not available. Please try again later.", Files.RulesWebsiteURL), "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            DisableAllButtons();
            using (WebClient wc = new WebClient())
            {

                wc.DownloadFile(Files.RulesWebsiteURL, RSARulesRoot + "\\Rules.zip");
                string zipPath = RSARulesRoot + @"\Rules.zip";
                string extractPath = RSARulesRoot;
                // The archive is disposed before the zip is deleted, since an open archive keeps
                // the file in use.
                ZipArchive archive = ZipFile.OpenRead(zipPath);
                ExtractToDirectory(archive, extractPath, true);
                archive.Dispose();
                if (Files.FileExists(zipPath))
                {
                    File.Delete(zipPath);
                }

                // Check if we have an rules version...
                RulesEngine.ReadFirstRule(RSARulesRoot + RSAEditChecks + "\\" + RSAFirstRuleFile);

                // A null sender comes from the constructor's first-install call, where no success
                // message is shown.
                if (sender != null)
                {
                    MessageBox.Show("Rules successfully downloaded to " + extractPath);
                }
            }
            SetButtonVisibility();
        }


        /// <summary>
        /// Downloads the same archive into a "Server" folder beside the rule folders, which
        /// CreateCheckBoxList excludes by name.
        /// </summary>
        private void CheckServerRulesVersion()
        {
            if (!RemoteFileExists(Files.RulesWebsiteURL))
            {
                WriteEvent(String.Format("The Rules file is not available on the Rules website: {0}.  Cannot check for newer rules.", Files.RulesWebsiteURL));
                return;
            }
            using (WebClient wc = new WebClient())
            {

                wc.DownloadFile(Files.RulesWebsiteURL, RSARulesRoot + @"\ServerRules.zip");
                string zipPath =  RSARulesRoot + @"\ServerRules.zip";
                string extractPath = RSARulesRoot + "Server" ;
                ZipArchive archive = ZipFile.OpenRead(zipPath);
                ExtractToDirectory(archive, extractPath, true);
                archive.Dispose();
                if (Files.FileExists(zipPath))
                {
                    File.Delete(zipPath);
                }

                RulesXml.RsaRules serverRulesRoot = RulesEngine.ReadServerFirstRule(RSARulesRoot + "Server\\" + RSAEditChecks + "\\" + RSAFirstRuleFile);

                // Uses inequality, so any difference in modified date, newer or older, brings up
                // the message.
                if (RulesXml.RSARulesModifiedDate != serverRulesRoot.ModifiedDate)
                {
                    MessageBox.Show("A new version of the RSA Rules is available dated: " + serverRulesRoot.ModifiedDate + "\n Click Options -> Update Rules to download");
                }
            }
        }
        /// <summary>
        /// With overwrite false, it defers to the framework's extraction, which doesn't replace
        /// existing files. Otherwise it resolves each entry's full path, rejects entries that land
        /// outside the destination, creates folders and writes files over existing ones.
        /// </summary>
        public void ExtractToDirectory(ZipArchive archive, string destinationDirectoryName, bool overwrite)
        {
            if (!overwrite)
            {
                archive.ExtractToDirectory(destinationDirectoryName);
                return;
            }
            string destinationRoot = Path.GetFullPath(destinationDirectoryName);
            // The trailing separator stops a prefix match of "C:\Rules" from also accepting
            // "C:\RulesOther\x".
            if (!destinationRoot.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                destinationRoot += Path.DirectorySeparatorChar;
            }
            foreach (ZipArchiveEntry file in archive.Entries)
            {
                string completeFileName = Path.GetFullPath(Path.Combine(destinationRoot, file.FullName));
                if (!completeFileName.StartsWith(destinationRoot, StringComparison.OrdinalIgnoreCase))
                {
                    throw new IOException("Extracting the archive entry '" + file.FullName + "' would place it outside the destination folder.");
                }
                string directory = Path.GetDirectoryName(completeFileName);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                // Entries with an empty Name are folder entries; for them only the folder above is
                // created.
                if (file.Name != "")
                {
                    file.ExtractToFile(completeFileName, true);
                }
            }
        }

        /// <summary>
        /// The first entry is the latest edit checks folder with fixed display text. Each other
        /// subfolder of RSARulesRoot except "RSA Edit Checks" and "Server" follows, using its name
        /// as both text and value. All entries start unchecked.
        /// </summary>
        public void CreateCheckBoxList()
        {
            if (!Directory.Exists(RSARulesRoot + RSAEditChecks))
            {
                return;
            }

            TheList = new ObservableCollection<BoolStringClass>();
            TheList.Add(new BoolStringClass
            {
                TheText = RSAEditChecksCheckboxText,
                TheValue = Path.GetFileName(Path.GetDirectoryName(RSAEditChecks + "\\*.*")),
                Checked = false
            });

            foreach (string dir in System.IO.Directory.GetDirectories(RSARulesRoot))
            {
                // Same trick on a full path: "...\Rules\Custom" plus "\*.*" yields "Custom".
                if (((Path.GetFileName(Path.GetDirectoryName(dir + "\\" + "*.*")) != RSAEditChecks)) && ((Path.GetFileName(Path.GetDirectoryName(dir + "\\" + "*.*")) != "Server")))
                {
                    TheList.Add(new BoolStringClass
                    {
                        TheText = Path.GetFileName(Path.GetDirectoryName(dir + "\\" + "*.*")),
                        TheValue = Path.GetFileName(Path.GetDirectoryName(dir + "\\" + "*.*")),
                        Checked = false
                    });
                }
            }

            // Setting DataContext after the list is built lets XAML bindings to TheList find it.
            this.DataContext = this;
        }

        private void CheckBoxZone_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
        }

        private void chkboxHeaderRow_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
        }

        private void chkboxGenerate_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
        }

        /// <summary>
        /// Setting Handled keeps the application running; the controls are reset and the progress
        /// bar hidden because a failed run may have left it showing.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Ok here")]
        void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            string exceptionMessage = e.Exception.Message != null ? e.Exception.Message : "No exception message found";
            string innerExceptionMessage = e.Exception.InnerException != null ? e.Exception.InnerException.Message : "No inner exception found.";

            string errorMessage = string.Format("An unhandled exception occurred: {0}", $"{exceptionMessage}\nInner exception: {innerExceptionMessage}");
            MessageBox.Show(errorMessage, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);

            WriteEvent(errorMessage);

            e.Handled = true;
            SetButtonVisibility();

            pbRun.IsIndeterminate = false;
            pbRun.Visibility = System.Windows.Visibility.Hidden;
        }
        /// <summary>
        /// Writes the message to the Windows Application event log under the source "Application",
        /// creating that source if it is absent. Each call writes two entries: one with default
        /// type and one marked as an error with event ID 234.
        /// </summary>
        private void WriteEvent(string errorMessage)
        {
            string sSource;
            string sLog;
            string sEvent;

            sSource = "Application";
            sLog = "Application";
            sEvent = errorMessage;

            if (!EventLog.SourceExists(sSource))
                EventLog.CreateEventSource(sSource, sLog);

            EventLog.WriteEntry(sSource, sEvent);
            EventLog.WriteEntry(sSource, sEvent, EventLogEntryType.Error, 234);
        }

    }
}
