// Stands in for the host application's API: its COM interfaces to the running MapBasic
// applications and their globals, with plain holders that implement them.
using System.Collections;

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
    /// A running MapBasic application, with no globals set. Its MBX is not here, so a command given
    /// to Do runs nothing.
    /// </summary>
    public class MapBasicApplication : DMapBasicApplication, IMapBasicApplication
    {
        private readonly string _name;

        public MapBasicApplication(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        public IEnumerable MBGlobals
        {
            get { return new DMBGlobal[0]; }
        }

        public void Do(string stmt)
        {
        }
    }
}
