/*
 * Declares types for COM clients, each with a fixed GUID so its COM identity stays the same across
 * builds: two enums whose values are set explicitly, and an interface.
 */
using System;
using System.Runtime.InteropServices;


namespace MSAToolsLibrary
{
	[Guid("DEDF3881-F908-4BDD-86E9-1D1D2AA4AE6D")]
	[ComVisible(true)]
	public enum CompactDBMode : Int32
	{
		Compact = 0,
		ConvertToMDB = 1,
		ConvertToACCDB = 2,
		AddPassword = 3,
		EditPassword = 4,
		DeletePassword = 5
	}
}


namespace MSAToolsLibrary
{
	/// <summary>
	/// Because it derives from IUnknown only, COM callers must bind early through the vtable and
	/// can't make late-bound IDispatch calls.
	/// </summary>
	[Guid("2D95F269-8C65-48C1-8B3D-35AFC5F4ED7A")]
	[ComVisible(true)]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IDiscussionItem
	{
		string Name { get; set; }
		DateTime Week { get; set; }
		Int32 Location { get; set; }
	}

	[Guid("C7BDB877-3115-4DC0-AFA7-E2F7B5ED987C")]
	[ComVisible(true)]
	public enum DisplayPublisherMode
	{
		Everyone = 0,
		Congregation = 1,
		ForeignLanguageGroup = 2
	}



}
