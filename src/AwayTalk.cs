/*
 * Plain data record holding the speaker, talk number, congregation and meeting date of one talk,
 * all freely settable with no validation.
 */
using System;

namespace MSAToolsLibrary
{
    public class AwayTalk
    {
        public string Speaker
        {
            get;
            set;
        }

        public string TalkNumber
        {
            get;
            set;
        }

        public string Congregation
        {
            get;
            set;
        }

        public DateTime MeetingDate
        {
            get;
            set;
        }
    }
}
