/*
 * Explicitly numbered enums for a publisher's appointment, gender and service status. The numbers
 * fixed here are the values COM clients pass, so existing members must keep their numbers.
 */
using System;
using System.Runtime.InteropServices;

namespace MSAToolsLibrary.PublisherEntry
{
    [ComVisible(true)]
    [Guid("ADC11E48-4309-4810-841C-1DF48C33F19B")]
    public enum Appointed : int
    {
        NotAppointed        = 0,
        MinisterialServant  = 1,
        Elder               = 2
    }// enum Appointed

    [ComVisible(true)]
    [Guid("7A9147DD-65B9-4734-AAE3-188DD9CF6C50")]
    public enum Gender : int
    {
        Male    = 0,
        Female  = 1
    }// enum Gender

    [ComVisible(true)]
    [Guid("349F714C-13DA-409F-AE2D-8006297CCFC8")]
    public enum Serving : int
    {
        UnbaptisedPublisher = 0,
        Publisher           = 1,
        RegularPioneer      = 2,
        Other               = 3
    }// enum Serving
}//namespace PublisherEntry
