/*
 * One talk outline a speaker offers: its number and whether it is a favourite, both written as XML
 * attributes on its element. Speaker.AddTalkOutline keeps at most one per number.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace MSAToolsLibrary.DatabaseManagers
{
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [Guid("AD3F49DE-5F30-4C99-9037-BDAF6F0E3E13")]
    public class TalkOutline
    {
        // Fields
        private int _Number;
        private bool _Favourite;

        [XmlAttribute]
        public int Number
        {
            get { return _Number; }
            set { _Number = value; }
        }

        [XmlAttribute]
        public bool Favourite
        {
            get { return _Favourite; }
            set { _Favourite = value; }
        }

        public TalkOutline()
        { }

        public TalkOutline(int number, bool favourite)
        {
            _Number = number;
            _Favourite = favourite;
        }
    }
}
