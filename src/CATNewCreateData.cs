/*
 * Runs a project-creation template in two stages. A NewCreateAdaptor subclass asks the user for
 * choices and fills Dico, then Execute adds "prjpath" and passes Dico to InfFileEngine. The engine
 * reads the .inf file named by the NAME key and skips lines switched off by
 * [!if]/[!else]/[!endif]. It acts on [!Copy], [!mkdir] and [!mkxmlidcard] relative to prjpath.
 * Copy expands a model template into a new file, replacing [!output KEY], [!include], [!GenTLUUID]
 * and [!date], and then opens that file. Once the whole .inf has run, every written path is sent
 * in one refresh event.
 */
using System; 
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using EnvDTE80;
using QuavaNex.VisualStudio.CATWSInterop;
using QuavaNex.VisualStudio.CATSCMBase;


namespace QuavaNex.VisualStudio.CATNewBase
{
    public abstract class NewCreateAdaptor
    {
        /// <summary>
        /// Where the new project (could be the project name for the projectitem) should be created
        /// </summary>
        protected string Newpath;
        /// <summary>
        /// Subclasses fill these entries while asking the user, and the engine reads NAME, tests
        /// keys in [!if] conditions and substitutes values for [!output KEY]. Because Add is used,
        /// a second Execute on the same instance throws ArgumentException on the repeated
        /// "prjpath".
        /// </summary>
        protected readonly Dictionary<string, string> Dico = new Dictionary<string, string>();


        protected NewCreateAdaptor(string contextPath)
        {
            Newpath = contextPath;
        }

        public void Execute()
        {
            if (!AskUserForCustomParameters()) return;

            // This is added after the dialog, so prjpath holds any change the subclass made to
            // Newpath there, such as NewDataCreate appending "CNext".
            Dico.Add("prjpath", Newpath);
            ExecuteInfFile();
        }

        protected abstract bool AskUserForCustomParameters();
        /// <summary>
        /// Execute the .inf file
        /// </summary>
        /// <exception cref="FileNotFoundException" ></exception>
        /// <exception cref="Exception" ></exception>
        protected virtual bool ExecuteInfFile()
        {

            // The engine constructor throws when NAME is missing or its .inf does not exist, and
            // Execute returns 0, so this is true whenever no exception escapes.
            return new InfFileEngine(Dico).Execute() == 0;
        }
    }

    public class InfFileEngine
    {
        private readonly string _infFile;
        protected readonly Dictionary<string, string> Dico;
        private readonly string _assyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
        private string _filepathes = "";

        public InfFileEngine(Dictionary<string, string> dico)
        {
            Dico = dico;
            if (_assyPath == null) throw new Exception("inf engine not initialized");

            // An ODTMODE value replaces the root outright. Otherwise the assembly path is cut just
            // before its last "code", so "D:\R\code\bin\x.dll" gives "D:\R\" and then
            // "D:\R\resources\VisualStudio". A path with no "code" makes Substring throw.
            _assyPath = Dico.ContainsKey("ODTMODE") ? Dico["ODTMODE"] : _assyPath.Substring(0, _assyPath.LastIndexOf("code", StringComparison.Ordinal));
            _assyPath = Path.Combine(_assyPath, "resources\\VisualStudio");

            if (!Dico.ContainsKey("NAME")) throw new ArgumentException("NAME key is not define");
            // For NAME "CATModule" this is <root>\Templates.Rsc\inf\CATModule.inf; a missing file
            // fails here, before anything is created.
            _infFile = Path.Combine(_assyPath, "Templates.Rsc\\inf\\" + Dico["NAME"] + ".inf");
            if (!File.Exists(_infFile))
                throw new FileNotFoundException("the file is not in the runtimeview", _infFile);
        }


        /// <summary>
        /// doCopy is false inside a branch whose condition failed. depth counts the [!if] lines met
        /// while copying is off, so [!else] and [!endif] only act on the [!if] that switched
        /// copying off. Conditional lines are tested before doCopy, so they still take effect in
        /// skipped regions.
        /// </summary>
        public int Execute()
        {
            using (StreamReader sr = new StreamReader(_infFile))
            {
                bool doCopy = true;
                int depth = 0;
                while (!sr.EndOfStream)
                {
                    // On a match, Split returns four parts, e.g. "[!mkdir] src" gives "", "mkdir",
                    // " src", "". A line without a leading [!tag] stays whole and is skipped by
                    // the length test.
                    var tagPattern = new Regex("^\\[!([^\\]]*)\\](.*)$");

                    var cs = sr.ReadLine();
                    if (cs == null) continue;

                    cs = cs.Trim();
                    if (cs.StartsWith("[!if")) { If_Keyword(ref doCopy, ref depth, cs); continue; }
                    if (cs.StartsWith("[!else") && depth == 0) { doCopy = else_Keyword(doCopy); continue; }
                    if (cs.StartsWith("[!endif")) { endif_Keyword(ref doCopy, ref depth); continue; }
                    if (!doCopy) continue;


                    string[] res = tagPattern.Split(cs);

                    if (res.Length <= 3) continue;
                    string outStr = res[2].Trim();

                    // Values are substituted before dispatch, so "[!mkdir] [!output PROJECT_NAME]"
                    // creates a folder named after the project. Unknown keys stay as written.
                    foreach (var os in Dico.Keys)
                        outStr = outStr.Replace("[!output " + os + "]", Dico[os]);

                    if (String.Compare(res[1], "Copy", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                        Copy_Keyword(outStr);
                    else if (String.Compare(res[1], "mkdir", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                        mkdir_Keyword(outStr);
                    else if (String.Compare(res[1], "mkxmlidcard", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                    {
                        mkxmlidcard_Keyword(outStr);
                    }
                }
            }

            // _filepathes lists every file Copy wrote, separated by semicolons.
            CatEventManager.Instance().SendAfterEvent(new CatAfterEventArgs(_filepathes, "", CATCommands.RefreshPackage, 0));
            WindowsInterop.Hook(null, new List<string>() { "modified outside the environment" }, new List<string>() { "Reload", "Oui", "Yes" }, 3000);
            return 0;
        }


        /// <summary>
        /// Text before the first space names the model and the rest is the target under prjpath, so
        /// "a.template src\a.cpp" writes &lt;prjpath&gt;\src\a.cpp from models\a.template. A line
        /// with no space does nothing, and unlike [!include] no ".template" suffix is added.
        /// </summary>
        private void Copy_Keyword(string chain)
        {
            if (chain != null)
            {
                int pos = chain.IndexOf(" ", StringComparison.Ordinal);
                if (pos > 0)
                {
                    string template = chain.Substring(0, pos);
                    string file = chain.Substring(pos + 1);
                    Instanciatetemplate(Path.Combine(Dico["prjpath"], file), template);
                }
            }
        }

        private void mkdir_Keyword(string chain)
        {
            string dirPath = Path.Combine(Dico["prjpath"], chain);
            // CreateDirectory also makes any missing parent folders.
            if (!Directory.Exists(dirPath)) Directory.CreateDirectory(dirPath);
        }

        private void mkxmlidcard_Keyword(string chain)
        {
            // The identity card is generated first and the optional web step runs next. Only after
            // both is <prjpath>\<chain>\IdentityCard\IdentityCard.xml opened in the editor.
            CreateXmlIdCard(chain);
            if (Dico.Keys.Contains("WITHWEB")) withwebKeyword();
            //open file
            var dte2 = (DTE2)CatToolServices.Instance.ServiceProvider.GetService(typeof (EnvDTE.DTE));
            var idCardPath = Path.Combine(Dico["prjpath"], chain, "IdentityCard", "IdentityCard.xml");
            if (dte2 != null && dte2.ItemOperations != null) dte2.ItemOperations.OpenFile(idCardPath, EnvDTE.Constants.vsViewKindAny);
        }

        private void withwebKeyword()
        {
            // PROJECT_NAME plus EXT when present, so "MyFw" and ".tst" give "MyFw.tst". The web
            // step is dropped without notice when the name holds one of the listed characters.
            string fileName = Dico.ContainsKey("EXT") ? Dico["PROJECT_NAME"] + Dico["EXT"] : Dico["PROJECT_NAME"];
            if (!IsSafeCommandArgument(fileName)) return;
            var cmd = string.Format("mkICBatch {0} -new -last -do toolPrerequisite:name={1}", fileName, "VENWebBuildTools");
            var dc = new CatDosCommand("mkmk", cmd, "") { _ExecEnvironment = cmdEnvironment.Root, CanBeRestarted = false, RegisterTrace = false, SilentError = true };
            CatToolServices.Instance.ExecuteDosCommand(dc);
        }

        private static bool IsSafeCommandArgument(string value)
        {
            return value == null || value.IndexOfAny(new[] { '&', '|', '<', '>', '^', '"', '%', '\r', '\n' }) < 0;
        }

        private static void endif_Keyword(ref bool doCopy, ref int depth)
        {
            // This only acts while copying is off. An [!endif] of a nested skipped [!if] lowers
            // depth from 1 to 0 and skipping continues. The next one takes depth to -1, which
            // turns copying back on and resets depth to 0.
            if (!doCopy) if (--depth < 0)
                {
                    doCopy = true;
                    depth = 0;
                }
        }

        private static bool else_Keyword(bool doCopy)
        {
            // Called only at depth 0, where flipping doCopy switches between the taken and skipped
            // branch.
            return !doCopy;
        }

        private void If_Keyword(ref bool doCopy, ref int depth, string cs)
        {
            // Substring(5, Length-6) drops "[!if " and the closing "]", so "[!if WITHWEB]" (13
            // chars) gives "WITHWEB". Inside a skipped region the condition is only counted, not
            // evaluated.
            if (doCopy)
                doCopy = EvaluateExpression(cs.Substring(5, (cs.Length - 6)));
            else
                depth++;
        }

        private void CreateXmlIdCard(string framework)
        {
            if (!IsSafeCommandArgument(framework)) return;
            var mkCreateIC = new CatDosCommand("TCK", "mkCreateIC " + framework, "") { IsModal = true, RegisterTrace = false };
            CatToolServices.Instance.ExecuteDosCommand(mkCreateIC);
        }

        /// <summary>
        /// This function generate the file (@file) from the template (template) and finally opens it
        /// </summary>
        /// <param name="file"></param>
        /// <param name="template"></param>
        private void Instanciatetemplate(string file, string template)
        {
            var dirName = Path.GetDirectoryName(file);
            // Missing folders are made without asking in ODTMODE. Otherwise the user confirms, and
            // Cancel leaves this file unwritten and unlisted while the .inf keeps running.
            if ((dirName != null) && !Directory.Exists(dirName))
            {
                if (Dico.ContainsKey("ODTMODE"))
                {
                    Directory.CreateDirectory(dirName);
                }
                else
                    if (MessageBox.Show(string.Format(CATNewBase_nls.DoesnTExistDoYouWantToCreateIt, dirName), CATNewBase_nls.NewItem,
                                      MessageBoxButtons.OKCancel, MessageBoxIcon.Question,
                                      MessageBoxDefaultButton.Button1) == DialogResult.OK)
                        Directory.CreateDirectory(dirName);
                    else
                        return;
            }

            // The template is checked before the file is opened, so a missing template leaves
            // the file as it was.
            string templateFile = Path.Combine(_assyPath, "Templates.Rsc\\models\\" + template);
            if (!File.Exists(templateFile))
                throw new FileNotFoundException("the file is not in the runtimeview", templateFile);

            // Any existing file is overwritten, and the writer is disposed in finally so the
            // handle closes even if an included template is missing.
            var swDest = new StreamWriter(file);
            try
            {

                Debug.WriteLine("Writting file :" + file);
                ParseTemplateFile(templateFile, ref swDest);
            }
            finally
            {
                swDest.Dispose();
            }

            _filepathes += file + ";";

            // faire le open ici
            var dte2 = (DTE2)CatToolServices.Instance.ServiceProvider.GetService(typeof(EnvDTE.DTE));
            if (dte2 != null && dte2.ItemOperations != null) dte2.ItemOperations.OpenFile(file, EnvDTE.Constants.vsViewKindAny);
        }

        /// <summary>
        /// Uses the same conditional rules as Execute, but with its own doCopy and depth, so each
        /// included template starts in copying mode. A kept line is written when DecodeTags returns
        /// 1.
        /// </summary>
        private void ParseTemplateFile(string templateFile, ref StreamWriter swDest)
        {
            using (StreamReader sr = new StreamReader(templateFile))
            {
                bool doCopy = true;
                int depth = 0;
                Debug.Indent();
                while (!sr.EndOfStream)
                {
                    var cs = sr.ReadLine();
                    if (cs == null) continue;

                    cs = cs.Trim();
                    if (cs.StartsWith("[!if")) { If_Keyword(ref doCopy, ref depth, cs); continue; }
                    if (cs.StartsWith("[!else") && depth == 0) { doCopy = else_Keyword(doCopy); continue; }
                    if (cs.StartsWith("[!endif")) { endif_Keyword(ref doCopy, ref depth); continue; }
                    if (!doCopy) continue;


                    switch (DecodeTags(ref cs, ref swDest))
                    {
                        case 0:
                            break;
                        case 1:
                            swDest.WriteLine(cs);
                            Debug.WriteLine(cs);
                            break;
                    }
                }
            }
            Debug.Unindent();
        }



        /// <summary>
        /// Control the content in a line of xml file of inf file
        /// check if the file or inf content exist
        /// </summary>
        /// <param name="cs"></param>
        /// <param name="swDest"></param>
        /// <returns></returns>
        protected virtual int DecodeTags(ref string cs, ref StreamWriter swDest)
        {
            // Comment lines are dropped, and an include writes the included template in place of
            // its own line; both return 0. Other lines have GenTLUUID, output and date tags
            // replaced, in that order, and return 1.
            if (cs.StartsWith("[!comment")) return 0;
            if (cs.StartsWith("[!include")) { swDest = include_Keyword(cs, swDest); return 0; }


            if (cs.Contains("[!GenTLUUID]")) cs = GenTLUUID_Keyword(cs);
            if (cs.Contains("[!output")) cs = output_Keyword(cs);
            if (cs.Contains("[!date")) cs = date_Keyword(cs);

            return 1;
        }

        /// <summary>
        /// this procedure is used for the include keyword, that include another template
        /// </summary>
        /// <param name="cs"></param>
        /// <param name="swDest"></param>
        /// <returns></returns>
        /// <exception cref="FileNotFoundException" ></exception>
        private StreamWriter include_Keyword(string cs, StreamWriter swDest)
        {
            // Substring(10) skips "[!include " and the text up to "]" names the model, so
            // "[!include header]" reads models\header.template.
            string file = cs.Substring(10);
            file = file.Substring(0, file.IndexOf(']'));
            file = file.Trim();

            string templateFile = Path.Combine(_assyPath, "Templates.Rsc\\models\\" + file + ".template");
            if (!File.Exists(templateFile))
                throw new FileNotFoundException("the file is not in the runtimeview", templateFile);

            ParseTemplateFile(templateFile, ref swDest);
            return swDest;
        }

        /// <summary>
        /// add a flg for specifiy that a unique number need to be generate
        /// this kewyword is added to uuid tags in idl files.
        /// </summary>
        /// <param name="cs"></param>
        /// <returns></returns>
        private static string GenTLUUID_Keyword(string cs)
        {
            // Guid.ToString() gives five groups with a 12-character last group, so both checks
            // pass. The tag becomes a quoted "DCE:" value with the last two groups joined, e.g.
            // "DCE:3f2504e0-4f89-11d3-9a0c0305e82c3301". Every occurrence on a line gets that same
            // value.
            string rs = Guid.NewGuid().ToString();
            //Guid should be contain 5 part separate by '-'
            string[] f = rs.Split('-');
            if (f.Length == 5)
            {
                if (f[4].Length > 11)
                {
                    cs = cs.Replace("[!GenTLUUID]", "\"DCE:" + f[0] + "-" + f[1] + "-" + f[2] + "-" + f[3] + f[4] + "\"");
                }
            }
            return cs;
        }

        private string output_Keyword(string cs)
        {
            foreach (var s in Dico.Keys) { cs = cs.Replace("[!output " + s + "]", Dico[s]); }
            return cs;
        }

        private static string date_Keyword(string cs)
        {
            // In a .NET custom format "/" stands for the current culture's date separator, so
            // another character may appear.
            return cs.Replace("[!date]", DateTime.Now.ToString("yyyy/MM/dd"));
        }

        private bool EvaluateExpression(string exp)
        {
            bool b;
            // Tests run in this order: a literal true/false in any case, the whole text present as
            // a key, "A==B", then "!KEY". Anything else is false.
            if (bool.TryParse(exp, out b)) return b;

            //return TRUE if the key web present in the dictionary
            if (Dico.ContainsKey(exp)) return true;

            //we admit M as "format" of the parameters (i.e. (X == Y)). that can be change...
            //test if there is a "==" between two txt 
            var equalityPattern = new Regex("^(.*)==(.*)$");
            // The greedy groups split at the last "==", and the sides are not trimmed, so "X == Y"
            // compares "X " with " Y". With MODULE_TYPE set to "WEB", "MODULE_TYPE==WEB" compares
            // "WEB" with "WEB" and is true.
            if (equalityPattern.IsMatch(exp))
            {
                string[] res = equalityPattern.Split(exp);
                if (res.Length != 4) return false;
                if (Dico.ContainsKey(res[1])) res[1] = Dico[res[1]];
                if (Dico.ContainsKey(res[2])) res[2] = Dico[res[2]];

                return String.CompareOrdinal(res[1], res[2]) == 0;
            }

            // "!KEY" is true when KEY is absent.
            var negationPattern = new Regex("^!(.*)$");
            if (negationPattern.IsMatch(exp))
            {
                string[] res = negationPattern.Split(exp);
                return res.Length == 3 && !Dico.ContainsKey(res[1]);
            }
            return false;
        }
    }

}
