/*
 * Names a congregation's talk coordinator and attaches a MemoInfo of notes about them. The default
 * constructor creates an empty MemoInfo, so after XML loading it is not null, while Name stays
 * null until set.
 */
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace MSAToolsLibrary.DatabaseManagers
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("5E78AC2B-387F-4719-B5DF-D749D9C2145A")]
    public class TalkCoordinator : ITalkCoordinator
    {
        // Fields
        private string _Name;
        private MemoInfo _MemoInfo;

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public MemoInfo MemoInfo
        {
            get { return _MemoInfo; }
            set { _MemoInfo = value; }
        }

        public TalkCoordinator()
        {
            _MemoInfo = new MemoInfo();
        }

        public TalkCoordinator(string name, MemoInfo memoInfo)
        {
            _Name = name;
            _MemoInfo = memoInfo;
        }
    }
}
