/*
 * A plain holder of one free-text note and five memo strings, exposed to COM through IMemoInfo and
 * serialized as ordinary elements. Congregation, Speaker and TalkCoordinator each create an empty
 * one in their default constructors, so their MemoInfo is only null when set that way.
 */
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace MSAToolsLibrary.DatabaseManagers
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("E21D568C-B686-47EC-9670-A687FE488490")]
    public class MemoInfo : IMemoInfo
    {
        // Fields
        private string _Notes;

        private string _Memo1;

        private string _Memo2;

        private string _Memo3;

        private string _Memo4;

        private string _Memo5;

        public string Notes
        {
            get { return _Notes; }
            set { _Notes = value; }
        }

        public string Memo1
        {
            get { return _Memo1; }
            set { _Memo1 = value; }
        }

        public string Memo2
        {
            get { return _Memo2; }
            set { _Memo2 = value; }
        }

        public string Memo3
        {
            get { return _Memo3; }
            set { _Memo3 = value; }
        }

        public string Memo4
        {
            get { return _Memo4; }
            set { _Memo4 = value; }
        }

        public string Memo5
        {
            get { return _Memo5; }
            set { _Memo5 = value; }
        }

        /// <summary>
        /// Used by XmlSerializer and by the owners' default constructors; all six strings start
        /// null.
        /// </summary>
        public MemoInfo()
        { }

        /// <summary>
        /// Stores the six values in order, without checks or trimming.
        /// </summary>
        public MemoInfo(string notes, string memo1, string memo2, string memo3, string memo4, string memo5)
        {
            _Notes = notes;
            _Memo1 = memo1;
            _Memo2 = memo2;
            _Memo3 = memo3;
            _Memo4 = memo4;
            _Memo5 = memo5;
        }
    }
}
