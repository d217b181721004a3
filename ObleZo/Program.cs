/*
 * Runs a smart card manager either as one-shot console commands or as a Windows Forms window. Run
 * picks the mode from whether a console was present and which recognized tokens ParseArgs finds.
 * It then sets up logging and loads 16-byte GlobalPlatform keys from the registry and from options
 * into static fields on GlobalPlatformManager. In console mode it runs every requested command, in
 * a fixed order, against the readers chosen by -reader, and commands that change a card need
 * exactly one reader. Output goes through WL to Global's indented writer. A successful pinchange
 * writes the new PIN back into the parsed options, so later commands in the same run use it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using GlobalPlatformLib;
using GlobalPlatformLib.PCSC;

namespace ObleZo
{
    static class Program
    {
        /// <summary>
        /// Gives the process a new console when AttachConsole finds no parent console to join, so
        /// logging and command output have somewhere to appear.
        /// </summary>
        [DllImport("kernel32.dll")]
        static extern bool AllocConsole();

        /// <summary>
        /// Called with -1 to join the console of the parent process; a false result means there is
        /// none, and AllocConsole is tried instead.
        /// </summary>
        [DllImport("kernel32", SetLastError = true)]
        static extern bool AttachConsole(int dwProcessId);

        /// <summary>
        /// Looked up by window title only, with the class name null, in ShowConsoleWindow to get
        /// the console window handle.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// ShowConsoleWindow passes 0 to hide and 1 to show normally.
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// WinForms needs a single-threaded apartment on the main thread, so the attribute stays on
        /// Main even though Run does all the work.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {

            Run(args);


        }

        /// <summary>
        /// Does everything in one pass: console detection, logging, key loading, then either the
        /// console commands or the GUI message loop. Console mode always returns before the GUI
        /// code. Any early return, such as a malformed key option, ends the process without opening
        /// a window.
        /// </summary>
        private static void Run(string[] args)
        {
            //find out if there's a console present when the process started
            bool hasConsole = true;
            // Console.Title serves as a console probe. Without an attached console, reading it can
            // throw or return an empty string, and either case means the process was not started
            // from a terminal.
            try
            {
                if (System.Console.Title == null || System.Console.Title == "")
                {
                    hasConsole = false;
                }
            }
            catch
            {
                hasConsole = false;
            }
            // Mono never fills Console.Title: there, a console is a terminal on standard input.
            if (Type.GetType("Mono.Runtime") != null) hasConsole = !Console.IsInputRedirected;
            // Becomes true for '-log -' or for a bare '-log' with no value, and sends log output
            // to a console.
            bool log = false;
            bool CLI = false;

            // Any of these tokens switches to console mode. Matching uses lower-cased text, so
            // 'listReaders' as written in the help text works too. initialisetoken/initializetoken
            // and deleteapplet/deleteapplets are spelling pairs that run the same branch.
            List<string> cliCommands = new List<string>(new string[] { "listreaders", "listcontainers", "propagatedefault", "importpkcs12", "deletecontainer", "pinchange", "initializetoken", "initialisetoken", "lockexclusively", "listapplets", "deleteapplet", "deleteapplets", "loadcapfile", "installcapfile" });
            cliCommands.AddRange(new string[] { "help", "-help", "--help", "/?" });
            // Every token ParseArgs treats as an option name; anything else becomes a value of the
            // option before it. Example: 'importpkcs12 -pkcs12file a.p12 -pkcs12pwd x -create'
            // yields the keys importpkcs12, -pkcs12file, -pkcs12pwd and -create, plus the empty
            // key.
            List<string> availableCliArgs = new List<string>();
            availableCliArgs.AddRange(new string[] { "-log", "-p" });
            availableCliArgs.AddRange(cliCommands);
            availableCliArgs.AddRange(new string[] { "-reader", "-pin" });
            availableCliArgs.AddRange(new string[] { "-pkcs12file", "-pkcs12pwd", "-container", "-containername", "-create" });
            availableCliArgs.AddRange(new string[] { "-newpin", "-label", "-aid", "-capfile" });
            // Each of these takes one hex string, which getKeyFromParam later checks for exactly
            // 16 bytes.
            availableCliArgs.AddRange(new string[] { "-enckey", "-mackey", "-kekkey" });

            // Printed unchanged for the help commands, and also when a console start gives no
            // recognized token.
            string helpText = "Generic:\r\nlistReaders         lists all available readers\r\nlistContainers      lists all containers\r\npropagateDefault    propagates the default certifiacte to the user certificate store\r\nhelp                displays this help text\r\n\r\npinchange [-pin <PIN>] [-newpin <new PIN>]\r\n    pinchange       change the current PIN\r\n   -pin             the current PIN - if ommited, you will be prompted\r\n   -newpin          the new PIN - if ommited, you will be prompted\r\n\r\nimportPKCS12 -pkcs12file <filename> -pkcs12pwd <password> <-container <index|name>|-create> [-containername <newContainername>]\r\n    importPKCS12    will import a PKCS#12 file to a specified (or automatic) container and generates a container name, or uses the specified '-containername'.\r\n   -pkcs12file      filename of the PKCS#12 file to import\r\n   -pkcs12pwd       password of the PKCS#12 file to import\r\n   -container       container name or index to overwrite/import to\r\n   -containername   new container name\r\n   -create          if specified, a new container will be generated, otherwise an existing one overwritten\r\n\r\ndeleteContainer -container <index|name>\r\n    deleteContainer deletes an existing container\r\n   -container       container name or index\r\n\r\nGlobal Options:\r\nThese options can be used in conjunction with all commands\r\n-reader <index|name> can be used to filter readers by index or name. Without filtering, most commands will apply to all available readers.\r\n-log <-|logfile>    '-' logs to standard out, otherwise writes to 'logfile'\r\n-enckey <enckey>    for GlobalPlatform communication with the token\r\n-mackey <mackey>    for GlobalPlatform communication with the token\r\n-kekkey <kekkey>    for GlobalPlatform communication with the token\r\n\r\nSolbetec Applet:\r\ninitializetoken -label <label> -pin <pin>\r\n    initializetoken initializes this token with the Solbetec Applet\r\n   -label           specifies the new token label\r\n   -pin             the new PIN for this token\r\n\r\nGlobal Platform:\r\nlistapplets\r\n    listapplets lists all applets installed on a Global Platform compatible token\r\n\r\nloadcapfile -capfile <filename>\r\n    loadcapfile loads a CAP file to the token\r\n   -capfile         the file to be loaded to the token\r\n\r\ninstallcapfile -capfile <filename>\r\n    installcapfile loads and installs a CAP file to the token\r\n   -capfile         the file to be loaded and installed to the token\r\n\r\ndeleteapplet -aid\r\n    deleteapplet removes an existing applet from a Global Platform compatible token\r\n   -aid             the application ID of an applet\r\n";

            //parse cli arguments
            Dictionary<string, List<string>> parsedArgs = ParseArgs(args, availableCliArgs.ToArray());

            //handle logging before checking for valid parameters
            List<string> lstTmp;
            // Logging is set up before options are validated, so messages from key parsing and
            // card access below are already captured. Each value other than '-' adds its own file
            // sink, so several -log values give several sinks.
            if (parsedArgs.TryGetValue("-log", out lstTmp)) {
                if (lstTmp.Count == 0) {
                    log = true;
                }
                foreach(string lstItem in lstTmp)
                {
                    if (lstItem == "-") {
                        log = true;
                    }
                    else
                    {
                        // Each file sink logs at verbose level; the size argument works out to 5 *
                        // 1048576 = 5,242,880 bytes.
                        Global.log.logs.Add(new Solbetec.LogToFile(
                                        lstItem,
                                        Solbetec.Log.LogLevel.VERBOSE,
                                        5 * 1024 * 1024,    //5MB per file
                                        3));
                    }
                }
            }

            // Console logging needs a console even when the GUI will run, so one is attached or
            // created here, independently of the CLI decision below.
            if (log) {
                if (!AttachConsole(-1))   // attach to the console of whatever process started this one.
                    AllocConsole();       // if we created a new console and output won't be seen, call FreeConsole()
                System.Console.WriteLine("Console opened...");

                Global.log.logs.Add(new Solbetec.LogToTextWriter(System.Console.Out, Solbetec.Log.LogLevel.VERBOSE));
            }


            bool forceCliGui = parsedArgs.ContainsKey("-p");
            // Any console command among the parsed keys forces console mode, however the process
            // was started.
            foreach (string cmd in cliCommands)
            {
                if (parsedArgs.ContainsKey(cmd))
                {
                    CLI = true;
                    break;
                }
            }
            // ParseArgs always creates the empty key, so Count == 1 means no recognized token was
            // given. Started from a terminal with nothing recognized, the program enters console
            // mode and the help check below prints the help text. Started without a console, the
            // same input opens the GUI.
            if (hasConsole && !CLI && parsedArgs.Count == 1) {
                CLI = true;
            }
            // Kept globally so that other code, such as Application_ApplicationExit, can tell
            // which mode is active.
            Global.CLI = CLI;

            //open a console window when in cli mode
            if (CLI) {
                if (!AttachConsole(-1))   // attach to the console of whatever process started this one.
                    AllocConsole();       // if we created a new console and output won't be seen, call FreeConsole()
                // Two blank lines separate the command output from whatever the console already
                // shows.
                WL("");
                WL("");
            }

            // The key is opened writable but only read here. A missing key leaves the reg* fields
            // as they were.
            RegistryKey rkGlobalPlatform = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Solbetec\Smart Card Middleware\GlobalPlatform", true);
            if (rkGlobalPlatform != null) {
                // Each value must be a 16-byte binary value; any other value is reported and
                // ignored.
                getKeyFromReg(rkGlobalPlatform, "EncKey", ref GlobalPlatformManager.regEncKey);
                getKeyFromReg(rkGlobalPlatform, "MacKey", ref GlobalPlatformManager.regMacKey);
                getKeyFromReg(rkGlobalPlatform, "KekKey", ref GlobalPlatformManager.regKekKey);
            }

            // Option keys go into separate console* fields, so the registry keys stay untouched. A
            // malformed option ends Run here, before any card access and before the GUI could
            // start.
            if (!getKeyFromParam(parsedArgs, "EncKey", ref GlobalPlatformManager.consoleEncKey)) return;
            if (!getKeyFromParam(parsedArgs, "MacKey", ref GlobalPlatformManager.consoleMacKey)) return;
            if (!getKeyFromParam(parsedArgs, "KekKey", ref GlobalPlatformManager.consoleKekKey)) return;

            if (CLI) {
                // The Count == 1 test matches the console-start default above, so that case prints
                // help instead of running nothing.
                if ((parsedArgs.Count == 1 && hasConsole != false) || parsedArgs.ContainsKey("help") || parsedArgs.ContainsKey("-help") || parsedArgs.ContainsKey("--help") || parsedArgs.ContainsKey("/?") || parsedArgs.ContainsKey("?"))
                {
                    WL(helpText);
                    return;
                }

                SCardHelper sch;
                try
                {
                    // If the helper cannot be created, the exception text is printed and the run
                    // ends before any reader is listed.
                    sch = new SCardHelper();
                }
                catch (SCARDException sce)
                {
                    WL(sce.ToString());
                    return;
                }

                // The full list is kept so that listings can show each reader's original index,
                // which is the value a numeric -reader filter selects.
                List<SCardHelper.Reader> readers = getReaders(sch);

                List<SCardHelper.Reader> filteredReaders = readers;

                // Empty means no filter was given; OneReader uses this to choose its error
                // message.
                string readerFilter = "";

                // Only the first -reader value is used; without the option every reader stays
                // selected.
                if (parsedArgs.TryGetValue("-reader", out lstTmp) && lstTmp.Count > 0)
                {
                    readerFilter = lstTmp[0];
                    filteredReaders = filterReaders(readers, readerFilter);
                }

                // Interactive: for each selected reader it waits for a key, connects shared
                // through GetSCard, waits again and then reconnects exclusively. Errors are
                // printed for that reader and the loop moves on to the next one.
                if (parsedArgs.ContainsKey("lockexclusively"))
                {
                    foreach (SCardHelper.Reader reader in filteredReaders)
                    {
                        try
                        {
                            WL("Press any key to lock shared: " + reader.readerName);
                            Console.ReadKey();

                            SCardHelper.SCard sc = reader.GetSCard();

                            WL("Press any key to lock exclusively: " + reader.readerName);
                            Console.ReadKey();

                            sc.ReconnectExclusive();
                        }
                        catch (SCARDException ex)
                        {
                            WL("SCARDException: " + ex.Message);
                        }
                        catch (Exception ex)
                        {
                            WL("Exception: " + ex.Message);
                        }
                    }
                }

                // list readers
                if (parsedArgs.ContainsKey("listreaders"))
                {
                    // Lists the reader lines, and through the short overload one card line under
                    // each.
                    dumpReaders(filteredReaders, readers);
                }
                // dump each card in reader
                if (parsedArgs.ContainsKey("listcontainers"))
                {
                    // Adds each card's container table under its reader line.
                    dumpReaders(filteredReaders, readers, true, true, false);
                }

                // propagate
                if (parsedArgs.ContainsKey("propagatedefault"))
                {
                    // Runs on every selected reader, not just one.
                    propagateDefault(filteredReaders);
                }


                // Both commands share this branch; installcapfile also sets the install flag for
                // loadCAPFile. Several -capfile values are loaded one after another onto the
                // single selected card.
                if (parsedArgs.ContainsKey("loadcapfile") || parsedArgs.ContainsKey("installcapfile"))
                {
                    // Commands that change a card need exactly one reader left after filtering;
                    // otherwise the whole run ends here, skipping any later commands.
                    if (!OneReader(filteredReaders, readerFilter)) return;


                    bool installAndMake = parsedArgs.ContainsKey("installcapfile");

                    try
                    {
                        // Connecting can raise an SCARDException, for example with no card
                        // present, which the outer catch reports.
                        SCardHelper.SCard sc = filteredReaders[0].GetSCard();

                        List<string> fileParams;
                        List<string> capFiles;

                        if (parsedArgs.TryGetValue("-capfile", out fileParams) && fileParams.Count > 0)
                        {
                            capFiles = fileParams;
                        }
                        else
                        {
                            WL("Missing capfile: -capfile <capfile>");
                            WL("");
                            return;
                        }

                        try
                        {
                            // Card name and label come from the card module wrapper. If either
                            // call throws, only the raw card name is shown.
                            WL(sc.mdiWrapper.GetCardName(sc.cardName) + " : " + sc.mdiWrapper.GetCardLabel("-"));
                        }
                        catch
                        {
                            WL(sc.cardName);
                        }

                        foreach (string capFile in capFiles) {
                            GlobalPlatformManager.loadCAPFile(sc, capFile, installAndMake);
                        }
                    }
                    catch (SCARDException ex)
                    {
                        // A card error ends the whole run, so later commands in the same
                        // invocation are skipped.
                        Global.log.send("SCARDException sce: " + ex.Message);
                        if (ex.NoCardInReader)
                        {
                            WL("No Card");
                        }
                        else
                        {
                            WL(ex.ToString());
                        }
                        WL("");
                        return;
                    }

                }
                // Each -aid value is a hex string, decoded to bytes and deleted in the given
                // order.
                if (parsedArgs.ContainsKey("deleteapplets") || parsedArgs.ContainsKey("deleteapplet"))
                {
                    if (!OneReader(filteredReaders, readerFilter)) return;

                    try
                    {
                        SCardHelper.SCard sc = filteredReaders[0].GetSCard();

                        List<string> appParams;
                        List<string> appIDs;

                        if (parsedArgs.TryGetValue("-aid", out appParams) && appParams.Count > 0)
                        {
                            appIDs = appParams;
                        }
                        else
                        {
                            WL("Missing applet ID: -aid <appletID>");
                            WL("");
                            return;
                        }

                        try
                        {
                            WL(sc.mdiWrapper.GetCardName(sc.cardName) + " : " + sc.mdiWrapper.GetCardLabel("-"));
                        }
                        catch
                        {
                            WL(sc.cardName);
                        }

                        foreach (string appID in appIDs)
                        {
                            // A failure in one deletion that raises an SCARDException stops the
                            // loop and ends the run.
                            GlobalPlatformManager.deleteApplet(sc, Global.HexToByte(appID));
                        }
                    }
                    catch (SCARDException ex)
                    {
                        Global.log.send("SCARDException sce: " + ex.Message);
                        if (ex.NoCardInReader)
                        {
                            WL("No Card");
                        }
                        else
                        {
                            WL(ex.ToString());
                        }
                        WL("");
                        return;
                    }

                }
                if (parsedArgs.ContainsKey("initialisetoken") || parsedArgs.ContainsKey("initializetoken"))
                {
                    if (!OneReader(filteredReaders, readerFilter)) return;


                    try
                    {
                        SCardHelper.SCard sc = filteredReaders[0].GetSCard();

                        string newLabel;

                        List<string> labelParams;

                        // Only the first -label value is used, and a missing label ends the run
                        // before any PIN prompt.
                        if (parsedArgs.TryGetValue("-label", out labelParams) && labelParams.Count > 0)
                        {
                            newLabel = labelParams[0];
                        }
                        else
                        {
                            WL("Missing token label: -label <label>");
                            WL("");
                            return;
                        }

                        string newPin;

                        List<string> newPinParams;

                        // A -pin value is taken as the new PIN with no confirmation; only the
                        // prompt path asks twice.
                        if (parsedArgs.TryGetValue("-pin", out newPinParams) && newPinParams.Count > 0)
                        {
                            newPin = newPinParams[0];
                        }
                        else
                        {
                            WL("Enter the new pin for: " + filteredReaders[0].readerName + ": " + sc.cardName + ":");
                            // The first entry becomes the check value and the second becomes the
                            // PIN; a mismatch ends the run without touching the card.
                            string pinAgainCheck = GetPin();

                            WL("Repeat the new pin: ");
                            newPin = GetPin();

                            if (newPin != pinAgainCheck)
                            {
                                WL("The new PIN numbers don't match.");
                                WL("");
                                return;
                            }
                        }

                        try
                        {
                            // Errors from initialization print only their message and end the run.
                            // The outer catch handles errors from GetSCard and the earlier steps.
                            GlobalPlatformManager.initialiseCard(sc, newLabel, newPin);
                        }
                        catch (SCARDException ex)
                        {
                            WL(ex.Message);
                            return;
                        }

                        WL("Token initialized.");
                        try
                        {
                            WL(sc.mdiWrapper.GetCardName(sc.cardName) + " : " + sc.mdiWrapper.GetCardLabel("-"));
                        }
                        catch
                        {
                            WL(sc.cardName);
                        }
                    }
                    catch (SCARDException ex)
                    {
                        Global.log.send("SCARDException sce: " + ex.Message);
                        if (ex.NoCardInReader)
                        {
                            WL("No Card");
                        }
                        else
                        {
                            WL(ex.ToString());
                        }
                        WL("");
                        return;
                    }

                }



                // pinChange
                if (parsedArgs.ContainsKey("pinchange"))
                {
                    if (!OneReader(filteredReaders, readerFilter)) return;

                    try
                    {
                        SCardHelper.SCard sc = filteredReaders[0].GetSCard();



                        string pin;

                        List<string> pinParams;
                        List<string> newpinParams;

                        // Without -pin, the current PIN is prompted with hidden input.
                        if (parsedArgs.TryGetValue("-pin", out pinParams) && pinParams.Count > 0)
                        {
                            pin = pinParams[0];
                        }
                        else
                        {
                            WL("Enter the pin for: " + filteredReaders[0].readerName + ": " + sc.mdiWrapper.GetCardName(sc.cardName) + ":");
                            pin = GetPin();
                        }

                        string newpin;

                        // Without -newpin, the new PIN is prompted twice and both entries must
                        // agree.
                        if (parsedArgs.TryGetValue("-newpin", out newpinParams) && newpinParams.Count > 0)
                        {
                            newpin = newpinParams[0];
                        }
                        else
                        {
                            WL("Enter the new pin for: " + filteredReaders[0].readerName + ": " + sc.mdiWrapper.GetCardName(sc.cardName) + ":");
                            string newpincheck = GetPin();

                            WL("Repeat the new pin: ");
                            newpin = GetPin();

                            if (newpin != newpincheck)
                            {
                                WL("The new PIN numbers don't match.");
                                WL("");
                                return;
                            }
                        }

                        // On success the new PIN replaces any -pin value in parsedArgs, so
                        // deletecontainer or importpkcs12 later in the same run authenticate with
                        // it. Example: 'pinchange -pin 1111 -newpin 2222 deletecontainer
                        // -container 3' authenticates the deletion with 2222.
                        if (ChangeAuthenticator(sc, pin, newpin))
                        {
                            if (!parsedArgs.TryGetValue("-pin", out pinParams))
                            {
                                pinParams = new List<string>();
                                parsedArgs.Add("-pin", pinParams);
                            }
                            pinParams.Clear();
                            pinParams.Add(newpin);
                        }
                        else
                        {
                            // A failed change ends the run before any later command.
                            return;
                        }
                    }
                    catch (SCARDException ex)
                    {
                        Global.log.send("SCARDException sce: " + ex.Message);
                        if (ex.NoCardInReader)
                        {
                            WL("No Card");
                        }
                        else
                        {
                            WL(ex.ToString());
                        }
                        WL("");
                        return;
                    }
                }
                if (parsedArgs.ContainsKey("deletecontainer"))
                {
                    // Container selection is checked before any reader is touched or any PIN is
                    // asked for.
                    string containerName = "";
                    // 255 stands for 'no index given'. byte.TryParse accepts only 0..255, so
                    // '-container 300' or '-container abc' is rejected, while an explicit 255
                    // counts the same as no index.
                    byte container = 255;
                    if (parsedArgs.TryGetValue("-container", out lstTmp))
                    {
                        if (lstTmp.Count > 0)
                        {
                            if (!byte.TryParse(lstTmp[0], out container))
                            {
                                WL("Can't parse container index: " + lstTmp[0]);
                                WL("");
                                return;
                            }
                        }
                        else
                        {
                            WL("Missing container index: -container <index>");
                            WL("");
                            return;
                        }
                    }
                    // When both options are given, DeleteContainer selects by index and ignores
                    // the name.
                    if (parsedArgs.TryGetValue("-containername", out lstTmp))
                    {
                        if (lstTmp.Count > 0)
                        {
                            containerName = lstTmp[0];
                        }
                        else
                        {
                            WL("Missing container name: -containername <name>");
                            WL("");
                            return;
                        }
                    }

                    // At least one of index or name is required.
                    if (containerName.Length == 0 && container == 255)
                    {
                        WL("Missing parameter '-container <containerIndex>' or '-containername <containerName>' to specify an existing container.");
                        WL("");
                        return;
                    }

                    if (!OneReader(filteredReaders, readerFilter)) return;


                    try
                    {
                        SCardHelper.SCard sc = filteredReaders[0].GetSCard();

                        string pin;

                        List<string> pinParams;

                        if (parsedArgs.TryGetValue("-pin", out pinParams) && pinParams.Count > 0)
                        {
                            pin = pinParams[0];
                        }
                        else
                        {
                            WL("Enter the pin for: " + filteredReaders[0].readerName + ": " + sc.mdiWrapper.GetCardName(sc.cardName) + ":");
                            pin = GetPin();
                        }

                        AuthenticatePin(sc, pin);
                        DeleteContainer(sc, container, containerName);
                    }
                    catch (SCARDException ex)
                    {
                        Global.log.send("SCARDException sce: " + ex.Message);
                        if (ex.NoCardInReader)
                        {
                            WL("No Card");
                        }
                        else
                        {
                            WL(ex.ToString());
                        }
                        WL("");
                        return;
                    }
                }
                if (parsedArgs.ContainsKey("importpkcs12"))
                {
                    if (!OneReader(filteredReaders, readerFilter)) return;

                    string containerName = "", container = "";
                    string pkcs12File, pkcs12Pwd;
                    bool create = false;

                    // importpkcs12 checks the reader count, the file's existence and all options
                    // before it connects to the card or asks for a PIN.
                    if (parsedArgs.TryGetValue("-pkcs12file", out lstTmp) && lstTmp.Count > 0)
                    {
                        pkcs12File = lstTmp[0];
                        if (!File.Exists(pkcs12File))
                        {
                            WL("File not found: " + pkcs12File);
                            WL("");
                            return;
                        }
                    }
                    else
                    {
                        WL("Missing parameter: -pkcs12file <fileName>");
                        WL("");
                        return;
                    }

                    // The password is taken from the command line and is never prompted for.
                    if (parsedArgs.TryGetValue("-pkcs12pwd", out lstTmp) && lstTmp.Count > 0)
                    {
                        pkcs12Pwd = lstTmp[0];
                    }
                    else
                    {
                        WL("Missing parameter: -pkcs12pwd");
                        WL("");
                        return;
                    }

                    // -create is a flag: only its presence counts, and any values after it are
                    // ignored.
                    create = parsedArgs.TryGetValue("-create", out lstTmp);

                    // Kept as text: ImportPKCS12 decides whether it is an index or a name.
                    if (parsedArgs.TryGetValue("-container", out lstTmp))
                    {
                        if (lstTmp.Count > 0)
                        {
                            container = lstTmp[0];
                        }
                        else
                        {
                            WL("Missing container index or name: -container <index|name>");
                            WL("");
                            return;
                        }
                    }
                    if (parsedArgs.TryGetValue("-containername", out lstTmp))
                    {
                        if (lstTmp.Count > 0)
                        {
                            containerName = lstTmp[0];
                        }
                        else
                        {
                            WL("Missing container name: -containername <name>");
                            WL("");
                            return;
                        }
                    }

                    // Without -create an existing target is required. With -create, -container is
                    // optional and only takes part in ImportPKCS12's free-slot checks.
                    if (!create && container.Length == 0)
                    {
                        WL("Missing parameter '-container <index|name>' to specify an existing container, or '-create' to create a new container.");
                        WL("");
                        return;
                    }


                    try
                    {
                        SCardHelper.SCard sc = filteredReaders[0].GetSCard();

                        string pin;

                        List<string> pinParams;

                        if (parsedArgs.TryGetValue("-pin", out pinParams) && pinParams.Count > 0)
                        {
                            pin = pinParams[0];
                        }
                        else
                        {
                            WL("Enter the pin for: " + filteredReaders[0].readerName + ": " + sc.mdiWrapper.GetCardName(sc.cardName) + ":");
                            pin = GetPin();
                        }

                        // The import runs after this call whatever the authentication printed.
                        AuthenticatePin(sc, pin);
                        ImportPKCS12(sc, pkcs12File, pkcs12Pwd, container, containerName, create);
                    }
                    catch (SCARDException ex)
                    {
                        Global.log.send("SCARDException sce: " + ex.Message);
                        if (ex.NoCardInReader)
                        {
                            WL("No Card");
                        }
                        else
                        {
                            WL(ex.ToString());
                        }
                        WL("");
                        return;
                    }
                }

                if (parsedArgs.ContainsKey("listapplets"))
                {
                    // Dumps each card with its GlobalPlatform applets but without containers.
                    dumpReaders(filteredReaders, readers, true, false, true);
                }

                //newline at the end
                WL("");

                // Console mode never falls through to the GUI.
                return;
            }

            //app will return when not defaulting to cli mode

            // launch gui app
            Application.EnableVisualStyles();
            // Must run before the first window is created, otherwise WinForms throws.
            Application.SetCompatibleTextRenderingDefault(false);
            try
            {
                // An exception escaping the message loop is shown in a message box with its stack
                // trace.
                Application.Run(new frmDranolinSCardManager());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// Shows the console window again when the GUI exits, but only outside console mode.
        /// </summary>
        static void Application_ApplicationExit(object sender, EventArgs e)
        {
            if (!Global.CLI) {
                ShowConsoleWindow(true);
            }
        }

        /// <summary>
        /// The console window is found by title: a random title is set, FindWindow looks it up, and
        /// the old title is restored afterwards. If no window has that title, visibility is left
        /// unchanged.
        /// </summary>
        static void ShowConsoleWindow( bool visible )
        {
            var oldConsoleTitle = Console.Title;

            Console.Title = "---hide---" + new Random().Next().ToString(); 
            IntPtr consoleWindow = FindWindow(null, Console.Title);
            if (consoleWindow != IntPtr.Zero)
            {
                if ( !visible ) { //hide
                    ShowWindow(consoleWindow, 0); //SW_HIDE
                }
                else {
                    ShowWindow(consoleWindow, 1); //SW_SHOWNORMAL
                }
            }

            Console.Title = oldConsoleTitle;
        }

        /// <summary>
        /// Copies the named value into key only when it is a byte array of exactly 16 bytes. A
        /// missing value leaves key unchanged. Any other type or length is logged and shown as an
        /// error, and execution continues.
        /// </summary>
        static void getKeyFromReg(RegistryKey rkGlobalPlatform, string keyName, ref byte[] key)
        {
            object value = rkGlobalPlatform.GetValue(keyName);
            if (value != null)
            {
                if (value is byte[] && ((byte[])value).Length == 16)
                {
                    key = (byte[])value;
                }
                else
                {
                    Global.log.send(rkGlobalPlatform.ToString() + @"\" + keyName + " is in the wrong format.");
                    Global.MessageBoxError(null, rkGlobalPlatform.ToString() + @"\" + keyName + " is in the wrong format. It needs to be a 16 bytes REG_BINARY value.");
                }
            }
        }

        /// <summary>
        /// The option name is '-' plus the lower-cased key name, e.g. 'EncKey' → '-enckey',
        /// matching how ParseArgs lower-cases tokens. Returns true when the option is absent or
        /// valid. Exactly one value is required, and it must decode to 16 bytes. Errors show a
        /// message box and return false, which makes Run stop.
        /// </summary>
        static bool getKeyFromParam(Dictionary<string, List<string>> parsedArgs, string keyName, ref byte[] key)
        {
            List<string> lstTmp;
            if (parsedArgs.TryGetValue("-" + keyName.ToLower(), out lstTmp))
            {
                if (lstTmp.Count > 1)
                {
                    Global.MessageBoxError(null, @"Parameter error '-" + keyName + "'. More than one option provided. Syntax: -" + keyName + " <" + keyName + ">");
                    return false;
                }
                if (lstTmp.Count < 1)
                {
                    Global.MessageBoxError(null, @"Parameter error '-" + keyName + "'. Missing parameter. Syntax: -" + keyName + " <" + keyName + ">");
                    return false;
                }
                byte[] newKey = Global.HexToByte(lstTmp[0]);
                if (newKey.Length == 16)
                {
                    key = newKey;
                }
                else
                {
                    Global.MessageBoxError(null, @"Parameters error '-" + keyName + "'. Wrong parameter length. Expecting 16 bytes");
                    return false;
                }
            }
            
            return true;
        }

        #region helper functions

        /// <summary>
        /// Guards commands that act on a single card. Returns true only when exactly one reader
        /// passed the filter; otherwise it prints why, with separate messages for a filtered and an
        /// unfiltered search.
        /// </summary>
        static bool OneReader(List<SCardHelper.Reader> filteredReaders, string readerFilter)
        {
            if (filteredReaders.Count == 0)
            {
                if (readerFilter.Length > 0)
                {
                    WL("No reader found which matches the provided filter: -reader " + readerFilter);
                }
                else
                {
                    WL("No reader found.");
                }
                WL("");
                return false;
            }
            if (filteredReaders.Count > 1)
            {
                if (readerFilter.Length > 0)
                {
                    WL("More than one reader match the provided filter: -reader " + readerFilter);
                }
                else
                {
                    WL("More than one reader found. Use -filter <idx|name> to select a reader. Use 'listreaders' to retrieve a list of available readers.");
                }
                WL("");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Authenticates the user role through the card module wrapper. A non-OK code is printed in
        /// hex, by enum name and with the Windows message for that code. The remaining-attempts
        /// count is printed only when the wrapper reports a non-negative number.
        /// </summary>
        static bool AuthenticatePin(SCardHelper.SCard sc, string pin)
        {
            int remaining = 0;

            try
            {
                SCardHelper.SCARD_RC authRes = sc.mdiWrapper.AuthenticatePin(MDIWrapper.CardUserID.user, pin, out remaining);
                if (authRes == SCardHelper.SCARD_RC.OK)
                {
                    WL("Authenticate OK.");
                    return true;
                }
                else
                {
                    // The double cast keeps the code's bit pattern, so a value such as 0x80000001
                    // becomes the int -2147483647 that Win32Exception takes.
                    System.ComponentModel.Win32Exception winEx = new System.ComponentModel.Win32Exception((int)(uint)authRes);
                    WL("Authenticate failed: " + String.Format("0x{0:X8} {1}", (int)(uint)authRes, authRes.ToString()));
                    WL(winEx.Message);
                    if (remaining >= 0)
                    {
                        WL("Remaining attempts: " + remaining);
                    }
                    return false;
                }
            }
            catch (SCARDException ex)
            {
                WL(ex.Message);
                return false;
            }

        }

        /// <summary>
        /// Uses the same reporting as AuthenticatePin, for a PIN change of the user role; returns
        /// true only on an OK result.
        /// </summary>
        static bool ChangeAuthenticator(SCardHelper.SCard sc, string pin, string newpin)
        {
            int remaining = 0;

            try
            {
                SCardHelper.SCARD_RC pinChangeRes = sc.mdiWrapper.ChangeAuthenticator(MDIWrapper.CardUserID.user, pin, newpin, out remaining);
                if (pinChangeRes == SCardHelper.SCARD_RC.OK)
                {
                    WL("PIN change OK.");
                    return true;
                }
                else
                {
                    System.ComponentModel.Win32Exception winEx = new System.ComponentModel.Win32Exception((int)(uint)pinChangeRes);
                    WL("PIN change failed: " + String.Format("0x{0:X8} {1}", (int)(uint)pinChangeRes, pinChangeRes.ToString()));
                    WL(winEx.Message);
                    if (remaining >= 0)
                    {
                        WL("Remaining attempts: " + remaining);
                    }
                    return false;

                }

            }
            catch (SCARDException ex)
            {
                WL(ex.Message);
                return false;
            }

        }

        /// <summary>
        /// Reads a line while the typed text is drawn in the background colour, then moves the
        /// cursor back to where input started and overwrites that many characters with spaces.
        /// Example: entering 1234 writes four spaces over it. The original colour is restored
        /// before returning.
        /// </summary>
        static string GetPin()
        {
            ConsoleColor origForegroundColor = Console.ForegroundColor;
            Console.ForegroundColor = Console.BackgroundColor;
            int pin_row = Console.CursorTop;
            int pin_col = Console.CursorLeft;
            string pin = Console.ReadLine();
            Console.SetCursorPosition(pin_col, pin_row);
            Console.WriteLine(new String(' ', pin.Length));

            Console.ForegroundColor = origForegroundColor;
            return pin;
        }

        /// <summary>
        /// Splits args into option → values. Each token is lower-cased and looked up in options. A
        /// match starts a new key; other tokens, kept in their original case, collect as values of
        /// the last key. Tokens before the first option go to the empty key, which is always
        /// present, even with no args. A repeated option merges its values.
        /// </summary>
        static Dictionary<string, List<string>> ParseArgs(string[] args, string[] options)
        {
            Dictionary<String, List<String>> parsedArgs = new Dictionary<string, List<string>>();

            List<string> optList = new List<string>(options);
            List<string> tmpList = new List<string>();
            string tmpKey = "";

            List<string> tmpVal;

            foreach (string rawArg in args)
            {
                string arg = rawArg.ToLower();
                // Example: ['-log','a.txt','-log','-'] gives '' → [] and '-log' → ['a.txt','-'],
                // since '-' is not an option and so becomes a value.
                if (optList.Contains(arg))
                {
                    if (!parsedArgs.TryGetValue(tmpKey, out tmpVal))
                    {
                        tmpVal = new List<string>();
                        parsedArgs.Add(tmpKey, tmpVal);
                    }
                    tmpVal.AddRange(tmpList);
                    tmpList = new List<string>();
                    tmpKey = arg;
                }
                else
                {
                    tmpList.Add(rawArg);
                }
            }
            // Flushes the values collected after the last option, or creates the empty key when no
            // option appeared at all.
            if (parsedArgs.TryGetValue(tmpKey, out tmpVal)) tmpVal.AddRange(tmpList); else parsedArgs.Add(tmpKey, tmpList);

            return parsedArgs;
        }

        /// <summary>
        /// Thin forwarders so the console code can write WL(...) without the Global prefix; output
        /// goes through Global's indentation state.
        /// </summary>
        public static void WL(string text) { Global.WL(text); }
        public static void WL(string format, params object[] args) { Global.WL(format, args); }

        /// <summary>
        /// indentIncrease and indentDecrease are called in pairs around nested output, as in
        /// dumpReaders and the container listings.
        /// </summary>
        public static void indentIncrease() { Global.indentIncrease(); }
        public static void startList() { Global.startList(); }
        public static void endList() { Global.endList(); }
        public static void indentDecrease() { Global.indentDecrease(); }


        /// <summary>
        /// Requires the Solbetec applet. With -create, the given index or name must not already be
        /// in use, and the import then goes to slot 255. Without -create, exactly one existing
        /// container must match. On success the cached container list is reset, then re-read for
        /// display.
        /// </summary>
        static void ImportPKCS12(SCardHelper.SCard sc, string pkcs12File, string pkcs12Pwd, string container, string containerName, bool create)
        {
            try
            {
                MDIWrapper mdiw = sc.mdiWrapper;
                // Both container operations need the PKI applet reported by the wrapper; without
                // it nothing is read or changed.
                if (!mdiw.SolbetecAppletInstalled)
                {
                    WL("The Solbetec PKI Applet is not installed on this card.");
                    return;
                }
                byte containerIdx = byte.MaxValue;

                // A container argument that parses as 0..255 is treated as an index and anything
                // else as a name. A container literally named '7' can therefore only be addressed
                // by its index.
                bool containerIsIndex = byte.TryParse(container, out containerIdx);

                // The checks compare against the container list cached on the wrapper.
                if (create)
                {
                    if (!containerIsIndex)
                    {
                        //check container name availability
                        foreach (MDIWrapper.CertificateMap cm in mdiw.containers)
                        {
                            if (cm.containerName == container)
                            {
                                WL("A container with the name '" + container + "' already exists (index: " + cm.idx + " ). To overwrite the container, ommit the '-create' parameter.");
                                return;
                            }
                        }
                    }
                    if (containerIsIndex)
                    {
                        //check container index availability
                        foreach (MDIWrapper.CertificateMap cm in mdiw.containers)
                        {
                            if (cm.idx == containerIdx)
                            {
                                WL("A container with the index '" + container + "' already exists (name: " + cm.containerName + " ). To overwrite the container, ommit the '-create' parameter.");
                                return;
                            }
                        }


                    }

                    // The name passed is the -containername value, which may be empty; the
                    // -container value is not forwarded.
                    mdiw.ImportPKCS12(255, pkcs12File, pkcs12Pwd, containerName);
                }
                else
                {
                    //match container
                    List<MDIWrapper.CertificateMap> matchedContainers = new List<MDIWrapper.CertificateMap>();
                    // An index match stops at the first hit. A name match collects every container
                    // with that name, because several can share one.
                    foreach (MDIWrapper.CertificateMap cm in mdiw.containers)
                    {
                        if (containerIsIndex)
                        {
                            if (cm.idx != containerIdx) continue;

                            matchedContainers.Add(cm);
                            break;
                        }
                        else
                        {
                            if (cm.containerName != container) continue;

                            matchedContainers.Add(cm);
                        }
                    }
                    // Neither an empty slot nor a missing name is created implicitly; the message
                    // points to -create instead.
                    if (matchedContainers.Count == 0)
                    {
                        if (!containerIsIndex)
                        {
                            WL("No container found which matches the name '" + container + "'. Use 'listcontainers' to retrieve a list of all available containers.");
                        }
                        else
                        {
                            WL("The container with the index '" + containerIdx + "' is empty. Use the option '-create' to create a new container instead, or the command 'listcontainers' to retrieve a list of all available containers.");
                        }
                        return;
                    }
                    else if (matchedContainers.Count > 1)
                    {
                        // Several matches are listed and nothing is overwritten.
                        WL("More than one container match the name '" + container + "'. Include the parameter '-container <index>' to specify which container should be overwritten.");
                        WL("Matching containers:");
                        indentIncrease();
                        dumpContainers(matchedContainers);
                        indentDecrease();
                        return;
                    }

                    // Exactly one match: its index is overwritten, with containerName as the new
                    // name.
                    mdiw.ImportPKCS12((byte)matchedContainers[0].idx, pkcs12File, pkcs12Pwd, containerName);
                }

                mdiw.resetContainers();
                WL("The certificate has been imported.");
                dumpCardContainers(sc);


            }
            catch (SCARDException ex)
            {
                WL(ex.ToString());
            }
        }

        /// <summary>
        /// Deletes one container, chosen by index, or by name when the index is 255. An index hit
        /// is taken at once; a name must match exactly one container, and several matches are
        /// listed instead of deleting anything. Afterwards the cached list is reset and printed
        /// again.
        /// </summary>
        static void DeleteContainer(SCardHelper.SCard sc, byte container, string containerName)
        {
            try
            {
                MDIWrapper mdiw = sc.mdiWrapper;
                if (!mdiw.SolbetecAppletInstalled)
                {
                    WL("The Solbetec PKI Applet is not installed on this card.");
                    return;
                }

                List<MDIWrapper.CertificateMap> matchedContainers = new List<MDIWrapper.CertificateMap>();

                // Repeats Run's check, so the method also holds its precondition when called on
                // its own.
                if (container == byte.MaxValue && containerName.Length == 0)
                {
                    WL("Missing container index or container name to overwrite.: -container <index> or -containername <name>");
                    return;
                }

                // Matching walks the wrapper's cached container list; no card write happens until
                // a single match is found.
                foreach (MDIWrapper.CertificateMap cm in mdiw.containers)
                {
                    if (container != byte.MaxValue)
                    {
                        if (cm.idx != container) continue;

                        matchedContainers.Add(cm);
                        break;
                    }
                    else
                    {
                        if (containerName != cm.containerName) continue;

                        matchedContainers.Add(cm);
                    }
                }

                if (matchedContainers.Count == 0)
                {
                    if (container == byte.MaxValue)
                    {
                        WL("No container found which matches the name '" + containerName + "'. Use 'listcontainers' to retrieve a list of all available containers.");
                    }
                    else
                    {
                        WL("The container with the index '" + container + "' is empty. Use the command 'listcontainers' to retrieve a list of all available containers.");
                    }
                    return;
                }
                else if (matchedContainers.Count > 1)
                {
                    WL("More than one container match the name '" + containerName + "'. Include the parameter '-container <index>' to specify which container should be deleted.");
                    WL("Matching containers:");
                    indentIncrease();
                    dumpContainers(matchedContainers);
                    indentDecrease();
                    return;
                }


                // The cached list is reset right after the deletion so that dumpCardContainers
                // reads the card again.
                mdiw.DeleteContainer((byte)matchedContainers[0].idx);
                mdiw.resetContainers();

                WL("The container has been removed.");
                dumpCardContainers(sc);
            }
            catch (SCARDException ex)
            {
                WL(ex.ToString());
            }
        }

        /// <summary>
        /// Prints a table with the columns Index, Default (* marks the default container),
        /// Container Name and the certificate text. The name column is as wide as the longest name
        /// or the 14-character header, plus one space. For example, a longest name of 20 characters
        /// gives a 21-wide column.
        /// </summary>
        static void dumpContainers(List<MDIWrapper.CertificateMap> containers)
        {
            int nameColumnWidth = "Container Name".Length;
            foreach (MDIWrapper.CertificateMap cm in containers)
            {
                if (cm.containerName.Length > nameColumnWidth) nameColumnWidth = cm.containerName.Length;
            }

            nameColumnWidth++;
            // The width is spliced into the composite format, e.g. '{2,-21}', which left-aligns
            // the name.
            WL("{0,-6}{1,-8}{2,-" + nameColumnWidth + "}{3}", "Index", "Default", "Container Name", "Certificate");
            foreach (MDIWrapper.CertificateMap cm in containers)
            {
                WL("{0,-6}{1,-8}{2,-" + nameColumnWidth + "}{3}", cm.idx, cm.isDefault ? "*" : "", cm.containerName, cm.ToString());
            }
        }

        /// <summary>
        /// Readers come back through an out parameter; the count, or 'null', is logged.
        /// </summary>
        static List<SCardHelper.Reader> getReaders(SCardHelper sch)
        {
            List<SCardHelper.Reader> readers;
            sch.MSCardListReaders(out readers);
            Global.log.send("sch.MSCardListReaders returned: " + (readers == null ? "null" : readers.Count + " readers"));
            return readers;
        }

        /// <summary>
        /// Resolves the -reader value to a list; '*' returns the given list object itself.
        /// </summary>
        static List<SCardHelper.Reader> filterReaders(List<SCardHelper.Reader> readers, string which)
        {
            List<SCardHelper.Reader> filteredReaders = new List<SCardHelper.Reader>();
            if (which == "*")
            {
                return readers;
            }
            // Values of one or two characters that parse as an int select by position, e.g. '1'
            // picks the second reader. An out-of-range or negative number falls through to name
            // matching.
            if (which.Length <= 2)
            {
                //try parsing the filter as an index
                int idx = -1;

                if (int.TryParse(which, out idx))
                {
                    int count = 0;
                    foreach (SCardHelper.Reader reader in readers)
                    {
                        if (count == idx)
                        {
                            filteredReaders.Add(reader);
                            return filteredReaders;
                        }

                        count++;
                    }
                }
            }

            // Asterisks set the match mode on the lower-cased name: 'abc*' means starts with
            // 'abc', '*abc' means ends with it, and '*abc*' means contains it. A value with no
            // asterisk sets no mode, so it matches no reader by name.
            bool filterEnd = which.EndsWith("*");
            bool filterStart = which.StartsWith("*");

            bool filterContains = filterEnd && filterStart;


            // Trim removes only leading and trailing asterisks; any inner asterisk stays and is
            // compared literally.
            which = which.ToLower().Trim(new char[] { '*' });

            if (filterContains)
            {
                filterEnd = filterStart = false;
            }

            foreach (SCardHelper.Reader reader in readers)
            {
                string rn = reader.readerName.ToLower();
                // && binds tighter than ||, so each mode is tested only with its own comparison.
                if (filterContains && rn.Contains(which) || filterEnd && rn.StartsWith(which) || filterStart && rn.EndsWith(which))
                {
                    filteredReaders.Add(reader);
                }
            }
            return filteredReaders;
        }

        /// <summary>
        /// Shows the position in the unfiltered list, so the printed index is the one a numeric
        /// -reader filter accepts.
        /// </summary>
        static void dumpReader(SCardHelper.Reader reader, List<SCardHelper.Reader> allReaders)
        {
            Global.log.send("Reader: " + reader.ToString());
            WL("{0,-8}{1}", allReaders.IndexOf(reader), reader.ToString());
        }

        /// <summary>
        /// Prints one line for the card. For a supported card it tries name, label and ATR, falls
        /// back to the raw name, and then optionally prints containers and GlobalPlatform applets.
        /// An unsupported card, or an SCARDException raised before the card is marked found, gets a
        /// '(not supported)' line with the ATR; the exception goes only to the log.
        /// </summary>
        static void dumpCard(SCardHelper.SCard sc, bool dumpContainers, bool dumpApplets)
        {
            Global.log.send("Got reader card.");
            bool foundSupportedCard = false;
            try
            {
                if (sc.supportedCard)
                {
                    try
                    {
                        Global.log.send("Card supported: " + sc.mdiWrapper.GetCardName(sc.cardName));
                        WL(sc.mdiWrapper.GetCardName(sc.cardName) + ": " + sc.mdiWrapper.GetCardLabel("") + ": [" + sc.atrString + "] ");
                    }
                    catch
                    {
                        Global.log.send("Card supported: " + sc.cardName);
                        WL(sc.cardName + " [" + sc.atrString + "]");
                    }
                    foundSupportedCard = true;
                    if (dumpContainers)
                    {
                        dumpCardContainers(sc);
                    }
                    if (dumpApplets) {
                        GlobalPlatformManager.listApplets(sc);
                    }
                }
                else
                {
                    Global.log.send("Card not supported: ProviderName: " + sc.cardModuleProviderName);
                }

            }
            catch (SCARDException ex)
            {
                Global.log.send("SCARDException: 0x" + ex.rc.ToString("X") + ": " + ex.ToString());
            }
            if (!foundSupportedCard)
            {
                WL(sc.cardName + " (not supported) [" + sc.atrString + "]");
            }

        }

        /// <summary>
        /// Connects to the reader's card first. If that fails, 'No Card' or the error message is
        /// printed in place of a card line.
        /// </summary>
        static void dumpCard(SCardHelper.Reader reader, bool dumpContainers, bool dumpApplets)
        {
            try
            {
                dumpCard(reader.GetSCard(), dumpContainers, dumpApplets);
            }
            catch (SCARDException sce)
            {
                Global.log.send("SCARDException sce: " + sce.Message);
                if (sce.NoCardInReader)
                {
                    WL("No Card");
                }
                else
                {
                    WL(sce.Message);
                }
            }
        }

        /// <summary>
        /// Card errors while reading containers are printed instead of passed on, so a listing can
        /// continue with the next reader.
        /// </summary>
        static void dumpCardContainers(SCardHelper.SCard sc)
        {
            try
            {
                dumpContainers(sc.mdiWrapper.containers);
            }
            catch (SCARDException sce)
            {
                Global.log.send("SCARDException sce: " + sce.Message);
                WL(sce.Message);
            }


        }

        /// <summary>
        /// Default listing: reader lines with one card line each, without containers or applets.
        /// </summary>
        static void dumpReaders(List<SCardHelper.Reader> filteredReaders, List<SCardHelper.Reader> allReaders)
        {
            dumpReaders(filteredReaders, allReaders, true, false, false);
        }

        /// <summary>
        /// Prints a header and then each filtered reader, with its card indented one level when
        /// cards or containers are requested. dumpApplets alone prints no card, so listapplets also
        /// passes dumpCards.
        /// </summary>
        static void dumpReaders(List<SCardHelper.Reader> filteredReaders, List<SCardHelper.Reader> allReaders, bool dumpCards, bool dumpContainers, bool dumpApplets)
        {
            WL("{0,-6}{1}", "Index", "Reader Name");
            foreach (SCardHelper.Reader reader in filteredReaders)
            {
                dumpReader(reader, allReaders);
                if (dumpCards || dumpContainers)
                {
                    indentIncrease();
                    dumpCard(reader, dumpContainers, dumpApplets);
                    indentDecrease();
                }
            }
        }

        /// <summary>
        /// Adds the container's certificate to the current user's personal (My) store, then checks
        /// the store contents to confirm it. A CryptographicException from the store is printed,
        /// indented, so the loop over containers goes on.
        /// </summary>
        static void propagateCert(MDIWrapper.CertificateMap cm)
        {
            WL("Propagating: " + cm.ToString());
            X509Certificate2 cert = cm.cert;
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            try
            {
                store.Add(cert);
                if (store.Certificates.Contains(cert))
                {
                    WL("The certificate \"" + cm.ToString() + "\" has been propagated.");
                }
                store.Close();
            }
            catch (CryptographicException ex)
            {
                WL("The certificate could not be propagated: ");
                indentIncrease();
                WL(ex.Message);
                indentDecrease();
            }
        }

        /// <summary>
        /// For every selected reader, copies each container certificate that is non-null and marked
        /// default into the user store. Each reader is handled separately, so a missing card only
        /// prints a message and the next reader still runs.
        /// </summary>
        static void propagateDefault(List<SCardHelper.Reader> filteredReaders)
        {
            foreach (SCardHelper.Reader reader in filteredReaders)
            {
                WL("{0}", reader.ToString());
                try
                {
                    SCardHelper.SCard sc = reader.GetSCard();

                    MDIWrapper mdiw = sc.mdiWrapper;
                    foreach (MDIWrapper.CertificateMap cm in mdiw.containers)
                    {
                        // Containers without a certificate are skipped even when marked default.
                        if (cm.cert != null && cm.isDefault)
                        {
                            propagateCert(cm);
                        }
                    }
                }
                catch (SCARDException sce)
                {
                    Global.log.send("SCARDException sce: " + sce.Message);
                    if (sce.NoCardInReader)
                    {
                        WL("No Card");
                    }
                    else
                    {
                        WL(sce.Message);
                    }
                }
            }
        }
        #endregion
    }
}
