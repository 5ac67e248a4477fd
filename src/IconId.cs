internal sealed partial class IconId : IconSet
{
	/// <summary>
	/// Passes 12, 12 and the drawable loaded from the resource package with LineFlags.NoFilter to
	/// the IconSet base. The constructor is private and is called only for Instance, so the image
	/// is loaded once during type initialization.
	/// </summary>
	private IconId()
		: base(12, 12, Drawable.Load(ResourcePackage.Instance.Open("Resources/default-icons.pxb"), LineFlags.NoFilter))
	{
	}

	/// <summary>
	/// Must stay above every icon field. Static field initializers run in textual order, so an Add
	/// call placed before this line would run while Instance is still null.
	/// </summary>
	[Singleton]
	public static readonly IconId Instance = new IconId();

	/// <summary>
	/// Each field registers one icon on Instance under a name string equal to the field name, and
	/// the numeric arguments are passed to Add unchanged. Icons are added in declaration order. A
	/// new icon is another such field placed anywhere below Instance.
	/// </summary>
	public static readonly Icon Alert = Instance.Add("Alert", 83, 44, 12, 11, 0, 0);

	public static readonly Icon Arrow1E = Instance.Add("Arrow1E", 144, 0, 7, 5, 2, 4);

	public static readonly Icon Arrow1N = Instance.Add("Arrow1N", 92, 14, 5, 7, 3, 3);

	public static readonly Icon Arrow1Ne = Instance.Add("Arrow1Ne", 168, 0, 5, 5, 3, 4);

	public static readonly Icon Arrow1Nw = Instance.Add("Arrow1Nw", 174, 0, 5, 5, 4, 4);

	public static readonly Icon Arrow1S = Instance.Add("Arrow1S", 98, 14, 5, 7, 3, 3);

	public static readonly Icon Arrow1Se = Instance.Add("Arrow1Se", 180, 0, 5, 5, 3, 4);

	public static readonly Icon Arrow1Sw = Instance.Add("Arrow1Sw", 186, 0, 5, 5, 4, 4);

	public static readonly Icon Arrow1W = Instance.Add("Arrow1W", 152, 0, 7, 5, 3, 4);

	public static readonly Icon Arrow2EW = Instance.Add("Arrow2EW", 117, 0, 8, 5, 2, 4);

	public static readonly Icon Arrow2NeSw = Instance.Add("Arrow2NeSw", 95, 6, 6, 6, 3, 3);

	public static readonly Icon Arrow2NS = Instance.Add("Arrow2NS", 55, 23, 5, 8, 4, 2);

	public static readonly Icon Arrow2SeNw = Instance.Add("Arrow2SeNw", 102, 6, 6, 6, 3, 3);

	public static readonly Icon Arrow4 = Instance.Add("Arrow4", 210, 23, 9, 9, 1, 2);

	public static readonly Icon Arrow4Diag = Instance.Add("Arrow4Diag", 220, 23, 9, 9, 2, 2);

	public static readonly Icon ArrowRefresh1E = Instance.Add("ArrowRefresh1E", 127, 33, 7, 9, 2, 1);

	public static readonly Icon ArrowRefresh1N = Instance.Add("ArrowRefresh1N", 142, 6, 9, 7, 1, 3);

	public static readonly Icon ArrowRefresh1S = Instance.Add("ArrowRefresh1S", 152, 6, 9, 7, 2, 2);

	public static readonly Icon ArrowRefresh1W = Instance.Add("ArrowRefresh1W", 135, 33, 7, 9, 3, 2);

	public static readonly Icon ArrowReturn1E = Instance.Add("ArrowReturn1E", 79, 6, 7, 6, 3, 4);

	public static readonly Icon ArrowReturn1N = Instance.Add("ArrowReturn1N", 64, 14, 6, 7, 4, 3);

	public static readonly Icon ArrowReturn1S = Instance.Add("ArrowReturn1S", 71, 14, 6, 7, 3, 3);

	public static readonly Icon ArrowReturn1W = Instance.Add("ArrowReturn1W", 87, 6, 7, 6, 2, 3);

	public static readonly Icon ArrowReturnThick1E = Instance.Add("ArrowReturnThick1E", 186, 14, 8, 8, 2, 2);

	public static readonly Icon ArrowReturnThick1N = Instance.Add("ArrowReturnThick1N", 195, 14, 8, 8, 2, 2);

	public static readonly Icon ArrowReturnThick1S = Instance.Add("ArrowReturnThick1S", 204, 14, 8, 8, 2, 2);

	public static readonly Icon ArrowReturnThick1W = Instance.Add("ArrowReturnThick1W", 213, 14, 8, 8, 2, 2);

	public static readonly Icon ArrowStop1E = Instance.Add("ArrowStop1E", 126, 0, 8, 5, 2, 4);

	public static readonly Icon ArrowStop1N = Instance.Add("ArrowStop1N", 61, 23, 5, 8, 4, 2);

	public static readonly Icon ArrowStop1S = Instance.Add("ArrowStop1S", 67, 23, 5, 8, 4, 2);

	public static readonly Icon ArrowStop1W = Instance.Add("ArrowStop1W", 135, 0, 8, 5, 3, 4);

	public static readonly Icon ArrowThick1E = Instance.Add("ArrowThick1E", 43, 6, 8, 6, 2, 4);

	public static readonly Icon ArrowThick1N = Instance.Add("ArrowThick1N", 27, 23, 6, 8, 2, 2);

	public static readonly Icon ArrowThick1Ne = Instance.Add("ArrowThick1Ne", 181, 6, 7, 7, 3, 3);

	public static readonly Icon ArrowThick1Nw = Instance.Add("ArrowThick1Nw", 189, 6, 7, 7, 3, 3);

	public static readonly Icon ArrowThick1S = Instance.Add("ArrowThick1S", 34, 23, 6, 8, 3, 2);

	public static readonly Icon ArrowThick1Se = Instance.Add("ArrowThick1Se", 197, 6, 7, 7, 1, 3);

	public static readonly Icon ArrowThick1Sw = Instance.Add("ArrowThick1Sw", 205, 6, 7, 7, 3, 3);

	public static readonly Icon ArrowThick1W = Instance.Add("ArrowThick1W", 52, 6, 8, 6, 2, 4);

	public static readonly Icon ArrowThick2EW = Instance.Add("ArrowThick2EW", 33, 6, 9, 6, 2, 3);

	public static readonly Icon ArrowThick2NeSw = Instance.Add("ArrowThick2NeSw", 222, 14, 8, 8, 2, 2);

	public static readonly Icon ArrowThick2NS = Instance.Add("ArrowThick2NS", 151, 33, 6, 9, 3, 2);

	public static readonly Icon ArrowThick2SeNw = Instance.Add("ArrowThick2SeNw", 231, 14, 8, 8, 2, 2);

	public static readonly Icon ArrowThickStop1E = Instance.Add("ArrowThickStop1E", 61, 6, 8, 6, 2, 3);

	public static readonly Icon ArrowThickStop1N = Instance.Add("ArrowThickStop1N", 41, 23, 6, 8, 3, 2);

	public static readonly Icon ArrowThickStop1S = Instance.Add("ArrowThickStop1S", 48, 23, 6, 8, 3, 2);

	public static readonly Icon ArrowThickStop1W = Instance.Add("ArrowThickStop1W", 70, 6, 8, 6, 3, 3);

	public static readonly Icon Battery0 = Instance.Add("Battery0", 246, 0, 10, 6, 1, 3);

	public static readonly Icon Battery1 = Instance.Add("Battery1", 0, 6, 10, 6, 1, 3);

	public static readonly Icon Battery2 = Instance.Add("Battery2", 11, 6, 10, 6, 1, 3);

	public static readonly Icon Battery3 = Instance.Add("Battery3", 22, 6, 10, 6, 1, 3);

	public static readonly Icon Bookmark = Instance.Add("Bookmark", 100, 33, 8, 9, 2, 2);

	public static readonly Icon Bullet = Instance.Add("Bullet", 213, 6, 7, 7, 2, 3);

	public static readonly Icon Calculator = Instance.Add("Calculator", 230, 23, 9, 9, 2, 2);

	public static readonly Icon Calendar = Instance.Add("Calendar", 109, 33, 8, 9, 2, 2);

	public static readonly Icon Cancel = Instance.Add("Cancel", 240, 14, 8, 8, 2, 2);

	public static readonly Icon Caret1E = Instance.Add("Caret1E", 110, 14, 4, 7, 5, 3);

	public static readonly Icon Caret1N = Instance.Add("Caret1N", 41, 0, 7, 4, 2, 4);

	public static readonly Icon Caret1Ne = Instance.Add("Caret1Ne", 192, 0, 5, 5, 3, 4);

	public static readonly Icon Caret1Nw = Instance.Add("Caret1Nw", 198, 0, 5, 5, 4, 4);

	public static readonly Icon Caret1S = Instance.Add("Caret1S", 49, 0, 7, 4, 2, 4);

	public static readonly Icon Caret1Se = Instance.Add("Caret1Se", 204, 0, 5, 5, 3, 4);

	public static readonly Icon Caret1Sw = Instance.Add("Caret1Sw", 210, 0, 5, 5, 4, 4);

	public static readonly Icon Caret1W = Instance.Add("Caret1W", 115, 14, 4, 7, 4, 3);

	public static readonly Icon Caret2EW = Instance.Add("Caret2EW", 109, 6, 10, 7, 1, 3);

	public static readonly Icon Caret2NS = Instance.Add("Caret2NS", 63, 44, 7, 10, 3, 1);

	public static readonly Icon Cart = Instance.Add("Cart", 143, 14, 11, 8, 0, 3);

	public static readonly Icon Check = Instance.Add("Check", 73, 23, 12, 9, 0, 2);

	public static readonly Icon CircleArrowE = Instance.Add("CircleArrowE", 136, 44, 12, 12, 0, 0);

	public static readonly Icon CircleArrowN = Instance.Add("CircleArrowN", 149, 44, 12, 12, 0, 0);

	public static readonly Icon CircleArrowS = Instance.Add("CircleArrowS", 162, 44, 12, 12, 0, 0);

	public static readonly Icon CircleArrowW = Instance.Add("CircleArrowW", 175, 44, 12, 12, 0, 0);

	public static readonly Icon CircleCheck = Instance.Add("CircleCheck", 188, 44, 12, 12, 0, 0);

	public static readonly Icon CircleClose = Instance.Add("CircleClose", 201, 44, 12, 12, 0, 0);

	public static readonly Icon CircleMinus = Instance.Add("CircleMinus", 214, 44, 12, 12, 0, 0);

	public static readonly Icon CirclePlus = Instance.Add("CirclePlus", 227, 44, 12, 12, 0, 0);

	public static readonly Icon CircleSmallClose = Instance.Add("CircleSmallClose", 221, 6, 7, 7, 3, 3);

	public static readonly Icon CircleSmallMinus = Instance.Add("CircleSmallMinus", 229, 6, 7, 7, 3, 3);

	public static readonly Icon CircleSmallPlus = Instance.Add("CircleSmallPlus", 237, 6, 7, 7, 3, 3);

	public static readonly Icon CircleTriangleE = Instance.Add("CircleTriangleE", 240, 44, 12, 12, 0, 0);

	public static readonly Icon CircleTriangleN = Instance.Add("CircleTriangleN", 0, 57, 12, 12, 0, 0);

	public static readonly Icon CircleTriangleS = Instance.Add("CircleTriangleS", 13, 57, 12, 12, 0, 0);

	public static readonly Icon CircleTriangleW = Instance.Add("CircleTriangleW", 26, 57, 12, 12, 0, 0);

	public static readonly Icon CircleZoomIn = Instance.Add("CircleZoomIn", 39, 57, 12, 12, 0, 0);

	public static readonly Icon CircleZoomOut = Instance.Add("CircleZoomOut", 52, 57, 12, 12, 0, 0);

	public static readonly Icon Clipboard = Instance.Add("Clipboard", 118, 44, 8, 11, 2, 1);

	public static readonly Icon Clock = Instance.Add("Clock", 240, 23, 9, 9, 2, 2);

	public static readonly Icon Close = Instance.Add("Close", 245, 6, 7, 7, 3, 3);

	public static readonly Icon CloseThick = Instance.Add("CloseThick", 0, 33, 9, 9, 2, 2);

	public static readonly Icon Comment = Instance.Add("Comment", 10, 33, 9, 9, 2, 3);

	public static readonly Icon Contact = Instance.Add("Contact", 122, 23, 10, 9, 1, 2);

	public static readonly Icon Copy = Instance.Add("Copy", 33, 44, 9, 10, 2, 2);

	public static readonly Icon Disk = Instance.Add("Disk", 20, 33, 9, 9, 2, 2);

	public static readonly Icon Document = Instance.Add("Document", 118, 33, 8, 9, 2, 2);

	public static readonly Icon DocumentB = Instance.Add("DocumentB", 0, 14, 7, 7, 3, 3);

	public static readonly Icon Eject = Instance.Add("Eject", 78, 14, 6, 7, 3, 3);

	public static readonly Icon ExtLink = Instance.Add("ExtLink", 0, 23, 8, 8, 2, 2);

	public static readonly Icon Flag = Instance.Add("Flag", 30, 33, 9, 9, 1, 3);

	public static readonly Icon FolderCollapsed = Instance.Add("FolderCollapsed", 86, 23, 11, 9, 0, 2);

	public static readonly Icon FolderOpen = Instance.Add("FolderOpen", 130, 14, 12, 8, 0, 3);

	public static readonly Icon Gear = Instance.Add("Gear", 204, 33, 10, 10, 2, 2);

	public static readonly Icon GripDiagonalSe = Instance.Add("GripDiagonalSe", 96, 44, 11, 11, 1, 1);

	public static readonly Icon GripDottedHorizontal = Instance.Add("GripDottedHorizontal", 9, 0, 10, 3, 1, 5);

	public static readonly Icon GripDottedVertical = Instance.Add("GripDottedVertical", 79, 44, 3, 10, 4, 2);

	public static readonly Icon GripSmallDiagonalSe = Instance.Add("GripSmallDiagonalSe", 8, 14, 7, 7, 3, 3);

	public static readonly Icon GripSolidHorizontal = Instance.Add("GripSolidHorizontal", 31, 0, 9, 4, 2, 5);

	public static readonly Icon GripSolidVertical = Instance.Add("GripSolidVertical", 171, 33, 4, 9, 5, 2);

	public static readonly Icon Heart = Instance.Add("Heart", 166, 14, 9, 8, 2, 3);

	public static readonly Icon Help = Instance.Add("Help", 165, 33, 5, 9, 4, 2);

	public static readonly Icon Home = Instance.Add("Home", 133, 23, 10, 9, 1, 2);

	public static readonly Icon Image = Instance.Add("Image", 98, 23, 11, 9, 1, 2);

	public static readonly Icon Info = Instance.Add("Info", 65, 57, 12, 12, 0, 0);

	public static readonly Icon Key = Instance.Add("Key", 215, 33, 10, 10, 1, 1);

	public static readonly Icon LightBulb = Instance.Add("LightBulb", 127, 44, 8, 11, 2, 1);

	public static readonly Icon Link = Instance.Add("Link", 180, 33, 11, 10, 1, 2);

	public static readonly Icon Locked = Instance.Add("Locked", 143, 33, 7, 9, 3, 2);

	public static readonly Icon MailClosed = Instance.Add("MailClosed", 155, 14, 10, 8, 1, 3);

	public static readonly Icon MailOpen = Instance.Add("MailOpen", 226, 33, 10, 10, 1, 1);

	public static readonly Icon Minus = Instance.Add("Minus", 0, 0, 8, 2, 2, 6);

	public static readonly Icon MinusThick = Instance.Add("MinusThick", 20, 0, 10, 3, 1, 5);

	public static readonly Icon NewWin = Instance.Add("NewWin", 176, 14, 9, 8, 2, 2);

	public static readonly Icon Note = Instance.Add("Note", 43, 44, 9, 10, 2, 2);

	public static readonly Icon Notice = Instance.Add("Notice", 176, 33, 3, 9, 5, 2);

	public static readonly Icon Pause = Instance.Add("Pause", 85, 14, 6, 7, 4, 3);

	public static readonly Icon Pencil = Instance.Add("Pencil", 40, 33, 9, 9, 2, 2);

	public static readonly Icon Person = Instance.Add("Person", 237, 33, 10, 10, 1, 1);

	public static readonly Icon PinS = Instance.Add("PinS", 71, 44, 7, 10, 3, 2);

	public static readonly Icon PinW = Instance.Add("PinW", 120, 6, 10, 7, 1, 3);

	public static readonly Icon Play = Instance.Add("Play", 172, 6, 8, 7, 3, 3);

	public static readonly Icon Plus = Instance.Add("Plus", 9, 23, 8, 8, 2, 3);

	public static readonly Icon PlusThick = Instance.Add("PlusThick", 50, 33, 9, 9, 2, 2);

	public static readonly Icon Power = Instance.Add("Power", 192, 33, 11, 10, 0, 1);

	public static readonly Icon Print = Instance.Add("Print", 60, 33, 9, 9, 2, 2);

	public static readonly Icon RadioOff = Instance.Add("RadioOff", 16, 14, 7, 7, 3, 3);

	public static readonly Icon RadioOn = Instance.Add("RadioOn", 24, 14, 7, 7, 3, 3);

	public static readonly Icon Refresh = Instance.Add("Refresh", 108, 44, 9, 11, 2, 1);

	public static readonly Icon Scissors = Instance.Add("Scissors", 0, 44, 10, 10, 2, 2);

	public static readonly Icon Script = Instance.Add("Script", 70, 33, 9, 9, 2, 2);

	public static readonly Icon Search = Instance.Add("Search", 144, 23, 10, 9, 1, 2);

	public static readonly Icon SeekEnd = Instance.Add("SeekEnd", 97, 0, 9, 5, 2, 4);

	public static readonly Icon SeekNext = Instance.Add("SeekNext", 73, 0, 11, 5, 1, 4);

	public static readonly Icon SeekPrev = Instance.Add("SeekPrev", 85, 0, 11, 5, 0, 4);

	public static readonly Icon SeekStart = Instance.Add("SeekStart", 107, 0, 9, 5, 2, 4);

	public static readonly Icon Shuffle = Instance.Add("Shuffle", 162, 6, 9, 7, 2, 3);

	public static readonly Icon Signal = Instance.Add("Signal", 32, 14, 7, 7, 3, 3);

	public static readonly Icon SignalDiag = Instance.Add("SignalDiag", 18, 23, 8, 8, 3, 2);

	public static readonly Icon SquareSmallClose = Instance.Add("SquareSmallClose", 40, 14, 7, 7, 3, 3);

	public static readonly Icon SquareSmallMinus = Instance.Add("SquareSmallMinus", 48, 14, 7, 7, 3, 3);

	public static readonly Icon SquareSmallPlus = Instance.Add("SquareSmallPlus", 56, 14, 7, 7, 3, 3);

	public static readonly Icon Star = Instance.Add("Star", 11, 44, 10, 10, 1, 1);

	public static readonly Icon Stop = Instance.Add("Stop", 216, 0, 5, 5, 4, 4);

	public static readonly Icon Suitcase = Instance.Add("Suitcase", 80, 33, 9, 9, 1, 2);

	public static readonly Icon Tag = Instance.Add("Tag", 22, 44, 10, 10, 1, 2);

	public static readonly Icon TransferEW = Instance.Add("TransferEW", 131, 6, 10, 7, 1, 3);

	public static readonly Icon TransferThickEW = Instance.Add("TransferThickEW", 110, 23, 11, 9, 1, 2);

	public static readonly Icon Trash = Instance.Add("Trash", 53, 44, 9, 10, 2, 2);

	public static readonly Icon Triangle1E = Instance.Add("Triangle1E", 120, 14, 4, 7, 5, 3);

	public static readonly Icon Triangle1N = Instance.Add("Triangle1N", 57, 0, 7, 4, 2, 4);

	public static readonly Icon Triangle1Ne = Instance.Add("Triangle1Ne", 222, 0, 5, 5, 4, 4);

	public static readonly Icon Triangle1Nw = Instance.Add("Triangle1Nw", 228, 0, 5, 5, 4, 4);

	public static readonly Icon Triangle1S = Instance.Add("Triangle1S", 65, 0, 7, 4, 2, 4);

	public static readonly Icon Triangle1Se = Instance.Add("Triangle1Se", 234, 0, 5, 5, 3, 4);

	public static readonly Icon Triangle1Sw = Instance.Add("Triangle1Sw", 240, 0, 5, 5, 4, 4);

	public static readonly Icon Triangle1W = Instance.Add("Triangle1W", 125, 14, 4, 7, 4, 3);

	public static readonly Icon Triangle2EW = Instance.Add("Triangle2EW", 160, 0, 7, 5, 3, 4);

	public static readonly Icon Triangle2NS = Instance.Add("Triangle2NS", 104, 14, 5, 7, 3, 3);

	public static readonly Icon Unlocked = Instance.Add("Unlocked", 155, 23, 10, 9, 1, 2);

	public static readonly Icon Video = Instance.Add("Video", 90, 33, 9, 9, 2, 2);

	public static readonly Icon VolumeOff = Instance.Add("VolumeOff", 158, 33, 6, 9, 2, 2);

	public static readonly Icon VolumeOn = Instance.Add("VolumeOn", 166, 23, 10, 9, 1, 2);

	public static readonly Icon Wrench = Instance.Add("Wrench", 177, 23, 10, 9, 1, 2);

	public static readonly Icon ZoomIn = Instance.Add("ZoomIn", 188, 23, 10, 9, 1, 2);

	public static readonly Icon ZoomOut = Instance.Add("ZoomOut", 199, 23, 10, 9, 1, 2);
}
