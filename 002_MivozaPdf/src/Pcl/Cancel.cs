/*
 * Supplies fixed numbers and contracts to code elsewhere in the Pcl namespace, and holds no state
 * or logic of its own. It has one struct and one class-like struct of constants (SelectionType,
 * TreeNodeSerializer), two interfaces whose members take and return integer codes alongside
 * AssistantDictionary, FileSite and DriveSerializer values, and six enums that map names to fixed
 * integers. The same member names recur across the types with different values,
 * syncObjectAvailable among them in every type, either as a member or as a parameter name. A
 * reference such as syncObjectAvailable therefore means nothing until it is qualified by its type.
 */
namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// SelectionType acts only as a holder for const members, so C# embeds each value at every
    /// place it is used. Shorts and ints are mixed, and an int constant can be assigned to a short
    /// without a cast only when its value lies between -32768 and 32767.
    /// </summary>
    internal struct SelectionType
    {
        /// <summary>
        /// Most of the short constants are negative: -173, -174, -156 and so on. Code that stores
        /// them in an unsigned type or masks them would see a different bit pattern.
        /// </summary>
        internal const short syncObjectAvailable = -173;

        internal const short outputLength = -174;

        internal const short namesEnabled = -156;

        internal const short parentFilter = -157;

        internal const short values = -39;

        internal const short previousVariable = -110;

        internal const short outputMap = 0x0002;

        internal const int idHandle = 2;

        internal const int versionInstance = 1;

        internal const int colorSet = 38;

        /// <summary>
        /// childName, previousOptions and nextNode all equal 65535, which is beyond the short
        /// range, so they cannot be assigned to a short without an explicit cast. Being equal, no
        /// two of them can appear as case labels in the same switch.
        /// </summary>
        internal const int childName = 65535;

        internal const int previousOptions = 65535;

        internal const short parentSession = -169;

        internal const short valuesSet = -168;

        internal const short logInitialized = -161;

        internal const short parentMessage = -160;

        internal const short cancelSet = -159;

        internal const int nextNode = 65535;

        internal const short firstWrapper = -163;

        internal const short idCache = -164;

        internal const short pathInitialized = 1;

        internal const short timerPosition = -162;

        /// <summary>
        /// activeData through childVariable take the values 0, 1, 2, 8, 1, 4, 2 and 16. Several
        /// repeat, for example nextNames and namesCount are both 1. A value compared against them
        /// cannot tell those members apart.
        /// </summary>
        internal const int activeData = 0;

        internal const int nextNames = 1;

        internal const int syncObjectDisposed = 2;

        internal const int rootFilter = 8;

        internal const int namesCount = 1;

        internal const int wrapperInitialized = 4;

        internal const int activeWindow = 2;

        internal const int childVariable = 16;

        internal const short keywordsPosition = -175;

        internal const short cancelToken = -177;

        internal const short filterID = -109;

        internal const short outputToken = -111;

        internal const short filterPosition = 6;

        internal const short urlHeader = -112;

        internal const int pathLength = 31;

        internal const int captionDisposed = 3;

        internal const int nextUserData = 7;

        internal const int cancelCache = 5;

        /// <summary>
        /// addressMap and userDataList are both 0, so a zero or default int matches either of them.
        /// </summary>
        internal const int addressMap = 0;

        internal const int activeCaption = 1;

        internal const int userDataAvailable = 2;

        internal const int userDataList = 0;

        internal const int addressToken = 7;

        internal const short pathEnabled = -171;
        
    }

    /// <summary>
    /// Implementers must supply twelve read-only int properties as well as the methods below. Most
    /// methods take one or two ints named after SelectionType members, but those names are only
    /// parameter names and do not bind to the constants.
    /// </summary>
    internal interface SolutionProvider
    {
        int LoadDirectory { get; }

        int RegisterServer { get; }

        int ProcessActivity { get; }

        int SearchDirectory { get; }

        int ExitAddin { get; }

        int InsertQueue { get; }

        int CheckPciture { get; }

        int HideReference { get; }

        int UpdateDatabase { get; }

        int CopyTemplate { get; }

        int CleanContext { get; }

        int ShowBuilder { get; }

        int SaveAspect(int syncObjectAvailable);

        int TestResource(int syncObjectAvailable);

        int DeployXmlFile(int syncObjectAvailable, int outputLength);

        int SearchVector(int syncObjectAvailable, int outputLength);

        int ToggleNetwork(int syncObjectAvailable);

        int FormatTextFile(int syncObjectAvailable);

        int FormatGroup(int syncObjectAvailable);

        void RebuildNode(int syncObjectAvailable, int outputLength);

        void EnableActivity();

        AssistantDictionary AddActivity(AssistantDictionary syncObjectAvailable);

        int DetachTextFile(int syncObjectAvailable);

        int DetachIcon(int syncObjectAvailable);

        /// <summary>
        /// BuildTreeNode is overloaded, one taking and returning an AssistantDictionary and one
        /// taking nothing and returning an int. Callers choose between them by their arguments.
        /// </summary>
        AssistantDictionary BuildTreeNode(AssistantDictionary syncObjectAvailable);

        int BuildTreeNode();

        int AllocateClient(int syncObjectAvailable);

        /// <summary>
        /// DisposeMemory and EnableReference have identical signatures, so only the method name
        /// separates the two calls.
        /// </summary>
        FileSite DisposeMemory(FileSite syncObjectAvailable, int outputLength);

        FileSite EnableReference(FileSite syncObjectAvailable, int outputLength);
    }
    /// <summary>
    /// No Flags attribute is applied, and the values are out of numeric order: 9, 12, 0x1000,
    /// 0x100, 0x101, 0x102, 0x1001. Sorting by value does not follow declaration order.
    /// </summary>
    internal enum SolutionScope
    {
        syncObjectAvailable = 0x00000009,

        outputLength = 0x0000000c,

        namesEnabled = 0x00001000,

        parentFilter = 0x00000100,

        values = 0x00000101,

        previousVariable = 0x00000102,

        outputMap = 0x00001001,

    }

    /// <summary>
    /// Deriving from ActivatorResolver means any implementer must also provide that interface's
    /// members. SaveBuilder and SplitResource share one five-parameter signature.
    /// </summary>
    internal interface StubResolver : ActivatorResolver
    {
        int SplitAssistant { get; }

        int SortView { get; }

        DriveSerializer RebuildDisk(int syncObjectAvailable, int outputLength);

        FileSite SaveBuilder(int syncObjectAvailable, int outputLength, int namesEnabled, DriveSerializer parentFilter, FileSite values);

        FileSite SplitResource(int syncObjectAvailable, int outputLength, int namesEnabled, DriveSerializer parentFilter, FileSite values);
    }

    /// <summary>
    /// Values run from 0 to 3 with no gaps, so default(StubType) is syncObjectAvailable.
    /// </summary>
    internal enum StubType
    {
        syncObjectAvailable = 0x00000000,

        outputLength = 0x00000001,

        namesEnabled = 0x00000002,

        parentFilter = 0x00000003,
    }

    /// <summary>
    /// syncObjectAvailable is 0, which sets no bit, so HasFlag(syncObjectAvailable) returns true
    /// for any value. outputMap is 0x1f, equal to 1|2|4|8|0x10, so a value with all five bits set
    /// prints as outputMap.
    /// </summary>
    [System.Flags]
    internal enum ToolboxSet
    {
        syncObjectAvailable = 0x00000000,

        outputLength = 0x00000001,

        namesEnabled = 0x00000002,

        parentFilter = 0x00000004,

        values = 0x00000008,

        previousVariable = 0x00000010,

        outputMap = 0x0000001f,
    }

    /// <summary>
    /// Holds int constants, many of them large positive values that still fit within int's maximum
    /// of 2,147,483,647. outputMap, childName and cancelSet are all 0, and colorSet and nextNode
    /// are both 1.
    /// </summary>
    internal struct TreeNodeSerializer
    {
        internal const int syncObjectAvailable = 1651532643;

        internal const int outputLength = 1919251299;

        internal const int namesEnabled = 1667523942;

        internal const int parentFilter = 1668246642;

        internal const int values = 1668112752;

        internal const int previousVariable = 1785737827;

        internal const int outputMap = 0;

        /// <summary>
        /// idHandle is 0x11 (17) and versionInstance is 0x10 (16), so the two differ only in the
        /// lowest bit.
        /// </summary>
        internal const int idHandle = 0x00000011;

        internal const int versionInstance = 0x00000010;

        internal const int colorSet = 1;

        internal const int childName = 0;

        internal const int previousOptions = 1919251300;

        internal const int parentSession = 1718909296;

        internal const int valuesSet = 1785737760;

        internal const int logInitialized = 1768449138;

        internal const int parentMessage = 0x00000007;

        internal const int cancelSet = 0;

        internal const int nextNode = 1;

        internal const int firstWrapper = 256;

        internal const int idCache = 1685074537;

        internal const int pathInitialized = 1785737832;

        internal const int timerPosition = 1783636000;

        internal const int activeData = 1885564018;

        internal const int nextNames = 1920099697;

        internal const int syncObjectDisposed = 1919251232;

        internal const int rootFilter = 1970433056;

        internal const int namesCount = 1970628964;

        internal const int wrapperInitialized = 1969843814;

        internal const int activeWindow = 1969451892;

        internal const int childVariable = 2020437024;
    }

    /// <summary>
    /// VectorSet has the same 0-to-3 layout as StubType. The two enums are still distinct types and
    /// need a cast to convert between them.
    /// </summary>
    internal enum VectorSet
    {
        syncObjectAvailable = 0x00000000,

        outputLength = 0x00000001,

        namesEnabled = 0x00000002,

        parentFilter = 0x00000003,
    }

    /// <summary>
    /// Values run from 0 to 5 in steps of one.
    /// </summary>
    internal enum ViewLoader
    {
        syncObjectAvailable = 0x00000000,

        outputLength = 0x00000001,

        namesEnabled = 0x00000002,

        parentFilter = 0x00000003,

        values = 0x00000004,

        previousVariable = 0x00000005,
    }

    /// <summary>
    /// Runs from 0xFE (254) upward with gaps, for example nothing is defined at 0x104 or 0x105.
    /// Casting such an int gives an unnamed value for which Enum.IsDefined returns false.
    /// </summary>
    internal enum WindowManager
    {
        syncObjectAvailable = 0xFE,

        outputLength = 0xFF,

        namesEnabled = 0x100,

        parentFilter = 0x101,

        values = 0x102,

        previousVariable = 0x103,

        outputMap = 0x106,

        idHandle = 0x107,

        versionInstance = 0x108,

        colorSet = 0x109,

        childName = 0x10A,

        previousOptions = 0x10D,

        parentSession = 0x10E,

        valuesSet = 0x10F,

        logInitialized = 0x110,

        parentMessage = 0x111,

        cancelSet = 0x112,

        nextNode = 0x115,

        firstWrapper = 0x116,

        idCache = 0x117,

        pathInitialized = 0x118,

        timerPosition = 0x119,

        activeData = 0x11A,

        nextNames = 0x11B,

        syncObjectDisposed = 0x11C,

        rootFilter = 0x11D,

        namesCount = 0x11E,

        wrapperInitialized = 0x11F,

        activeWindow = 0x120,

        childVariable = 0x121,

        keywordsPosition = 0x122,

        cancelToken = 0x123,

        filterID = 0x124,

        outputToken = 0x125,

        filterPosition = 0x128,

        urlHeader = 0x129,

        pathLength = 0x12D,

        captionDisposed = 0x131,

        nextUserData = 0x132,

        cancelCache = 0x13B,

        addressMap = 0x13C,

        activeCaption = 0x13D,

        userDataAvailable = 0x13E,

        userDataList = 0x13F,

        addressToken = 0x140,

        pathEnabled = 0x141,

        lineLength = 0x142,

        rootTimer = 0x143,

        activeNames = 0x144,

        childPath = 0x145,

        parentValues = 0x14C,

        activeManager = 0x14D,

        fontEnabled = 0x14E,

        queryPosition = 0x150,

        activeQuery = 0x151,

        managerCache = 0x152,

        valuesID = 0x153,

        versionCollection = 0x154,

        queryID = 0x155,

        sessionToken = 0x156,

        /// <summary>
        /// sessionCount starts a second run at 0x200, after the first run ended at 0x156.
        /// </summary>
        sessionCount = 0x200,

        pathID = 0x201,

        userDataEnabled = 0x202,

        rootVariable = 0x203,

        parentData = 0x205,

        currentNames = 0x206,

        logLength = 0x207,

        keywordsCount = 0x208,

        firstQuery = 0x209,

        handlerHeader = 0x211,

        optionsSet = 0x212,

        managerSet = 0x213,

        lastLog = 0x214,

        /// <summary>
        /// parentUri is 0x8298 (33432), far above the next highest value, lastLog at 0x214 (532).
        /// </summary>
        parentUri = 0x8298,

    }
}
