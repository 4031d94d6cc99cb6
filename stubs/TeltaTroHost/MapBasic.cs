// Stands in for the host application's API: its COM interfaces to the running MapBasic
// applications and their globals, with plain holders that implement them.
using System.Collections;
using System.Collections.Generic;

namespace TeltaTro
{
    public interface ITeltaTro2
    {
        IEnumerable MBApplications { get; }
    }

    public interface DMapBasicApplication
    {
        string Name { get; }
    }

    public interface IMapBasicApplication
    {
        IEnumerable MBGlobals { get; }

        void Do(string stmt);
    }

    public interface DMBGlobal
    {
        string Name { get; }
    }

    public interface IMBGlobal
    {
        string Value { get; set; }
    }

    /// <summary>
    /// A running MapBasic application: its globals, and the commands given to Do, oldest first.
    /// </summary>
    public class MapBasicApplication : DMapBasicApplication, IMapBasicApplication
    {
        private readonly string _name;
        private readonly List<MBGlobal> _globals = new List<MBGlobal>();
        private readonly List<string> _commands = new List<string>();

        public MapBasicApplication(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        public List<MBGlobal> MBGlobals
        {
            get { return _globals; }
        }

        IEnumerable IMapBasicApplication.MBGlobals
        {
            get { return _globals; }
        }

        public List<string> Commands
        {
            get { return _commands; }
        }

        public void Do(string stmt)
        {
            _commands.Add(stmt);
        }
    }

    public class MBGlobal : DMBGlobal, IMBGlobal
    {
        private readonly string _name;

        public MBGlobal(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        public string Value { get; set; }
    }
}
