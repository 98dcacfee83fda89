/*
 * Models a field service group that XML serialization writes as one element, carrying the id as an
 * attribute and the name as the element's text.
 */
namespace MSAToolsLibrary.PublisherEntry.FieldServiceGroups
{
    using System;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// Represents a field service meeting group
    /// </summary>
    public class Group
    {
        int id;
        string name;

        [XmlAttribute]
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        [XmlText]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public Group()
        {
            // Name starts empty rather than null; the two-argument constructor and the setter
            // store whatever they are given, null included.
            this.Id = 0;
            this.Name = String.Empty;
        }

        public Group(int groupId, string groupName)
        {
            this.Id = groupId;
            this.Name = groupName;
        }
    }
}
