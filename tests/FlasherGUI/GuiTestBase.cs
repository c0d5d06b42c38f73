using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FlasherBL;
using FlasherGUI;
using Xunit;

namespace Tests.FlasherGUI
{
    /// <summary>
    /// The GUI tests share CSettings, CSettingsBL and CLogger, so they run one at a time, with the
    /// settings file in a temporary folder instead of the user's.
    /// </summary>
    [CollectionDefinition("FlasherGUI", DisableParallelization = true)]
    public class GuiCollection
    {
    }

    [Collection("FlasherGUI")]
    public abstract class GuiTestBase : IDisposable
    {
        protected readonly string Folder;

        protected GuiTestBase()
        {
            Folder = Path.Combine(Path.GetTempPath(), "FlasherGUI-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            CSettings.FilePath = Path.Combine(Folder, "settings.bin");
            Restart();
            CSettingsBL.Instance.VcpFlasherType = CSettingsBL.EVcpFlasherType.Simple;
            CLogger.Instance.ShownLogTypes = CLogObject.EType.ALL;
            CLogger.Instance.ClearLog();
        }

        public virtual void Dispose()
        {
            CLogger.Instance.ShownLogTypes = CLogObject.EType.ALL;
            CSettings.Instance = null;
            try { Directory.Delete(Folder, true); } catch { }
        }

        /// <summary>
        /// As a new start of the program: the settings are read from the file again.
        /// </summary>
        protected static void Restart()
        {
            CSettings.Instance = null;
            CSettings unused = CSettings.Instance;
        }

        protected string WriteFile(string name, byte[] data)
        {
            string path = Path.Combine(Folder, name);
            File.WriteAllBytes(path, data);
            return path;
        }

        protected static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        protected static ToolStrip ToolStrip(Form form)
        {
            return Find<ToolStrip>(form, "toolStrip1");
        }

        /// <summary>
        /// Runs action while every message box that opens is answered with answer; returns each
        /// box's caption and text.
        /// </summary>
        protected static List<string[]> AnswerMessageBoxes(Action action, DialogResult answer = DialogResult.OK)
        {
            var seen = new List<string[]>();
            var known = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (!known.Contains(form) && form.GetType().Name.Contains("MessageBox"))
                        {
                            known.Add(form);
                            seen.Add(new[] { form.Text, MessageText(form) });
                            form.DialogResult = answer;
                            form.Close();
                        }
                    }
                };
                timer.Start();
                action();
                timer.Stop();
            }
            return seen;
        }

        // Mono's message box keeps its text in a private field.
        private static string MessageText(Form form)
        {
            FieldInfo field = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            return field?.GetValue(form) as string ?? string.Empty;
        }
    }
}
