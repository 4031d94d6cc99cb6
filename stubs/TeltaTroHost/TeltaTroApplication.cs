// Stands in for the host application's API: the running application. Do records each command in
// order; Eval answers from the table its caller fills, and "" for any other expression.
using System;
using System.Collections;
using System.Collections.Generic;

namespace TeltaTro.MelsaNex.Interop
{
    public class TeltaTroApplication : ITeltaTro2
    {
        private readonly List<string> _commands = new List<string>();
        private readonly Dictionary<string, string> _answers = new Dictionary<string, string>();
        private readonly List<MapBasicApplication> _mbApplications = new List<MapBasicApplication>();

        /// <summary>
        /// Commands given to Do, oldest first.
        /// </summary>
        public List<string> Commands
        {
            get { return _commands; }
        }

        /// <summary>
        /// Expression -> answer, as Eval gives it back.
        /// </summary>
        public Dictionary<string, string> Answers
        {
            get { return _answers; }
        }

        /// <summary>
        /// The MapBasic applications that are running.
        /// </summary>
        public List<MapBasicApplication> MBApplications
        {
            get { return _mbApplications; }
        }

        IEnumerable ITeltaTro2.MBApplications
        {
            get { return _mbApplications; }
        }

        public string Eval(string expr)
        {
            string answer;
            return _answers.TryGetValue(expr, out answer) ? answer : "";
        }

        public void Do(string stmt)
        {
            _commands.Add(stmt);
        }

        public DockWindow RegisterDockWindow(IntPtr hwnd)
        {
            return new DockWindow();
        }

        public void UnregisterDockWindow(DockWindow dockWindow)
        {
        }
    }
}
