/*
 * Defines three internal types that do not call one another here. CodeRegistry builds a fixed set
 * of read-only CodeEntry values in its constructor, finds them again by reflection and serves them
 * as one sorted array that is built once and shared. ArrayStack is a growable, array-backed
 * last-in-first-out stack; its enumerator walks from the top down and throws if the stack changes
 * during the walk. TextItem is a ByteTagBase subclass that holds one string and returns the
 * constant 3 from its override. The sorted array reflects the entries only if the constructor has
 * finished, and the readonly fields guarantee that.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Media;
using FirstFloor.XamlSpy;
using FirstFloor.XamlSpy.Networking;
using NLog;

internal sealed partial class CodeRegistry {
    /// <summary>
    /// Each EntryNNN field is readonly, so it can only be set in the constructor. GetItems finds
    /// these fields by reflection, keeping only public instance fields whose declared type is
    /// exactly CodeEntry. A new field of that kind therefore joins the sorted array with no other
    /// change. A field made private, static or of another type drops out of it.
    /// </summary>
    public readonly CodeEntry Entry001;

    public readonly CodeEntry Entry002;

    public readonly CodeEntry Entry003;

    public readonly CodeEntry Entry004;

    public readonly CodeEntry Entry005;

    public readonly CodeEntry Entry006;

    public readonly CodeEntry Entry007;

    public readonly CodeEntry Entry008;

    public readonly CodeEntry Entry009;

    public readonly CodeEntry Entry010;

    public readonly CodeEntry Entry011;

    public readonly CodeEntry Entry012;

    public readonly CodeEntry Entry013;

    public readonly CodeEntry Entry014;

    public readonly CodeEntry Entry015;

    public readonly CodeEntry Entry016;

    public readonly CodeEntry Entry017;

    public readonly CodeEntry Entry018;

    public readonly CodeEntry Entry019;

    public readonly CodeEntry Entry020;

    public readonly CodeEntry Entry021;

    public readonly CodeEntry Entry022;

    public readonly CodeEntry Entry023;

    public readonly CodeEntry Entry024;

    public readonly CodeEntry Entry025;

    public readonly CodeEntry Entry026;

    public readonly CodeEntry Entry027;

    public readonly CodeEntry Entry028;

    public readonly CodeEntry Entry029;

    public readonly CodeEntry Entry030;

    public readonly CodeEntry Entry031;

    public readonly CodeEntry Entry032;

    public readonly CodeEntry Entry033;

    public readonly CodeEntry Entry034;

    public readonly CodeEntry Entry035;

    public readonly CodeEntry Entry036;

    public readonly CodeEntry Entry037;

    public readonly CodeEntry Entry038;

    public readonly CodeEntry Entry039;

    public readonly CodeEntry Entry040;

    public readonly CodeEntry Entry041;

    public readonly CodeEntry Entry042;

    public readonly CodeEntry Entry043;

    public readonly CodeEntry Entry044;

    public readonly CodeEntry Entry045;

    public readonly CodeEntry Entry046;

    public readonly CodeEntry Entry047;

    public readonly CodeEntry Entry048;

    public readonly CodeEntry Entry049;

    public readonly CodeEntry Entry050;

    public readonly CodeEntry Entry051;

    public readonly CodeEntry Entry052;

    public readonly CodeEntry Entry053;

    public readonly CodeEntry Entry054;

    public readonly CodeEntry Entry055;

    public readonly CodeEntry Entry056;

    public readonly CodeEntry Entry057;

    public readonly CodeEntry Entry058;

    public readonly CodeEntry Entry059;

    public readonly CodeEntry Entry060;

    public readonly CodeEntry Entry061;

    public readonly CodeEntry Entry062;

    public readonly CodeEntry Entry063;

    public readonly CodeEntry Entry064;

    public readonly CodeEntry Entry065;

    public readonly CodeEntry Entry066;

    public readonly CodeEntry Entry067;

    public readonly CodeEntry Entry068;

    public readonly CodeEntry Entry069;

    public readonly CodeEntry Entry070;

    public readonly CodeEntry Entry071;

    public readonly CodeEntry Entry072;

    public readonly CodeEntry Entry073;

    public readonly CodeEntry Entry074;

    public readonly CodeEntry Entry075;

    public readonly CodeEntry Entry076;

    public readonly CodeEntry Entry077;

    public readonly CodeEntry Entry078;

    public readonly CodeEntry Entry079;

    public readonly CodeEntry Entry080;

    public readonly CodeEntry Entry081;

    public readonly CodeEntry Entry082;

    public readonly CodeEntry Entry083;

    public readonly CodeEntry Entry084;

    public readonly CodeEntry Entry085;

    public readonly CodeEntry Entry086;

    public readonly CodeEntry Entry087;

    public readonly CodeEntry Entry088;

    public readonly CodeEntry Entry089;

    public readonly CodeEntry Entry090;

    public readonly CodeEntry Entry091;

    public readonly CodeEntry Entry092;

    public readonly CodeEntry Entry093;

    public readonly CodeEntry Entry094;

    public readonly CodeEntry Entry095;

    public readonly CodeEntry Entry096;

    public readonly CodeEntry Entry097;

    public readonly CodeEntry Entry098;

    public readonly CodeEntry Entry099;

    public readonly CodeEntry Entry100;

    public readonly CodeEntry Entry101;

    public readonly CodeEntry Entry102;

    public readonly CodeEntry Entry103;

    public readonly CodeEntry Entry104;

    public readonly CodeEntry Entry105;

    public readonly CodeEntry Entry106;

    public readonly CodeEntry Entry107;

    public readonly CodeEntry Entry108;

    public readonly CodeEntry Entry109;

    public readonly CodeEntry Entry110;

    public readonly CodeEntry Entry111;

    public readonly CodeEntry Entry112;

    public readonly CodeEntry Entry113;

    public readonly CodeEntry Entry114;

    public readonly CodeEntry Entry115;

    public readonly CodeEntry Entry116;

    public readonly CodeEntry Entry117;

    public readonly CodeEntry Entry118;

    public readonly CodeEntry Entry119;

    public readonly CodeEntry Entry120;

    public readonly CodeEntry Entry121;

    public readonly CodeEntry Entry122;

    public readonly CodeEntry Entry123;

    public readonly CodeEntry Entry124;

    public readonly CodeEntry Entry125;

    public readonly CodeEntry Entry126;

    public readonly CodeEntry Entry127;

    public readonly CodeEntry Entry128;

    public readonly CodeEntry Entry129;

    public readonly CodeEntry Entry130;

    public readonly CodeEntry Entry131;

    public readonly CodeEntry Entry132;

    public readonly CodeEntry Entry133;

    public readonly CodeEntry Entry134;

    public readonly CodeEntry Entry135;

    public readonly CodeEntry Entry136;

    public readonly CodeEntry Entry137;

    public readonly CodeEntry Entry138;

    public readonly CodeEntry Entry139;

    public readonly CodeEntry Entry140;

    public readonly CodeEntry Entry141;

    public readonly CodeEntry Entry142;

    public readonly CodeEntry Entry143;

    public readonly CodeEntry Entry144;

    public readonly CodeEntry Entry145;

    public readonly CodeEntry Entry146;

    public readonly CodeEntry Entry147;

    public readonly CodeEntry Entry148;

    public readonly CodeEntry Entry149;

    public readonly CodeEntry Entry150;

    public readonly CodeEntry Entry151;

    public readonly CodeEntry Entry152;

    public readonly CodeEntry Entry153;

    public readonly CodeEntry Entry154;

    public readonly CodeEntry Entry155;

    public readonly CodeEntry Entry156;

    public readonly CodeEntry Entry157;

    public readonly CodeEntry Entry158;

    public readonly CodeEntry Entry159;

    public readonly CodeEntry Entry160;

    public readonly CodeEntry Entry161;

    public readonly CodeEntry Entry162;

    public readonly CodeEntry Entry163;

    public readonly CodeEntry Entry164;

    public readonly CodeEntry Entry165;

    public readonly CodeEntry Entry166;

    public readonly CodeEntry Entry167;

    public readonly CodeEntry Entry168;

    public readonly CodeEntry Entry169;

    public readonly CodeEntry Entry170;

    public readonly CodeEntry Entry171;

    public readonly CodeEntry Entry172;

    public readonly CodeEntry Entry173;

    public readonly CodeEntry Entry174;

    public readonly CodeEntry Entry175;

    public readonly CodeEntry Entry176;

    public readonly CodeEntry Entry177;

    public readonly CodeEntry Entry178;

    public readonly CodeEntry Entry179;

    public readonly CodeEntry Entry180;

    public readonly CodeEntry Entry181;

    public readonly CodeEntry Entry182;

    public readonly CodeEntry Entry183;

    public readonly CodeEntry Entry184;

    public readonly CodeEntry Entry185;

    public readonly CodeEntry Entry186;

    public readonly CodeEntry Entry187;

    public readonly CodeEntry Entry188;

    public readonly CodeEntry Entry189;

    public readonly CodeEntry Entry190;

    public readonly CodeEntry Entry191;

    public readonly CodeEntry Entry192;

    public readonly CodeEntry Entry193;

    public readonly CodeEntry Entry194;

    public readonly CodeEntry Entry195;

    public readonly CodeEntry Entry196;

    public readonly CodeEntry Entry197;

    public readonly CodeEntry Entry198;

    public readonly CodeEntry Entry199;

    public readonly CodeEntry Entry200;

    public readonly CodeEntry Entry201;

    public readonly CodeEntry Entry202;

    public readonly CodeEntry Entry203;

    public readonly CodeEntry Entry204;

    public readonly CodeEntry Entry205;

    public readonly CodeEntry Entry206;

    public readonly CodeEntry Entry207;

    public readonly CodeEntry Entry208;

    public readonly CodeEntry Entry209;

    public readonly CodeEntry Entry210;

    public readonly CodeEntry Entry211;

    public readonly CodeEntry Entry212;

    public readonly CodeEntry Entry213;

    /// <summary>
    /// Gives every EntryNNN field a CodeEntry built from the two integers shown. The assignments
    /// are not in field order, and that is harmless: nothing reads the fields by position, because
    /// ToSortedArray re-orders whatever GetItems returns. Any field left unassigned here would stay
    /// at its default value and still be returned by GetItems.
    /// </summary>
    public CodeRegistry() {
        Entry159 = new CodeEntry(2092225052, 10);
        Entry179 = new CodeEntry(6395757, 3);
        Entry069 = new CodeEntry(-1347762119, 3);
        Entry097 = new CodeEntry(1007367878, 10);
        Entry044 = new CodeEntry(-1427341416, 10);
        Entry053 = new CodeEntry(-2104540057, 10);
        Entry164 = new CodeEntry(-816340743, 3);
        Entry041 = new CodeEntry(1084538874, 3);
        Entry191 = new CodeEntry(-1916191821, 3);
        Entry027 = new CodeEntry(-2025177613, 3);
        Entry107 = new CodeEntry(-921794985, 3);
        Entry136 = new CodeEntry(-249695205, 5);
        Entry063 = new CodeEntry(1005633037, 3);
        Entry103 = new CodeEntry(2075624667, 3);
        Entry068 = new CodeEntry(1354440006, 10);
        Entry163 = new CodeEntry(389180286, 3);
        Entry123 = new CodeEntry(-126017696, 3);
        Entry101 = new CodeEntry(-1292112088, 3);
        Entry212 = new CodeEntry(-521514638, 3);
        Entry032 = new CodeEntry(-442859150, 5);
        Entry106 = new CodeEntry(-1812668514, 3);
        Entry211 = new CodeEntry(1577394470, 3);
        Entry006 = new CodeEntry(-2027530630, 3);
        Entry011 = new CodeEntry(-1400241931, 3);
        Entry130 = new CodeEntry(85919789, 5);
        Entry183 = new CodeEntry(-1710842965, 3);
        Entry091 = new CodeEntry(264295546, 3);
        Entry169 = new CodeEntry(-1239443327, 3);
        Entry125 = new CodeEntry(843759812, 3);
        Entry039 = new CodeEntry(1405920874, 8);
        Entry052 = new CodeEntry(-1017866416, 3);
        Entry142 = new CodeEntry(-217225947, 3);
        Entry098 = new CodeEntry(1844892926, 3);
        Entry028 = new CodeEntry(2101608090, 3);
        Entry186 = new CodeEntry(-1271447401, 3);
        Entry144 = new CodeEntry(-204905369, 3);
        Entry058 = new CodeEntry(-1744486507, 3);
        Entry029 = new CodeEntry(-828361224, 4);
        Entry102 = new CodeEntry(1057359195, 10);
        Entry109 = new CodeEntry(1578075911, 3);
        Entry165 = new CodeEntry(302174184, 3);
        Entry129 = new CodeEntry(-449523092, 3);
        Entry111 = new CodeEntry(1062056136, 3);
        Entry023 = new CodeEntry(-2071564945, 5);
        Entry119 = new CodeEntry(-1701072250, 10);
        Entry115 = new CodeEntry(808338614, 12);
        Entry200 = new CodeEntry(1384242531, 3);
        Entry157 = new CodeEntry(695079414, 3);
        Entry161 = new CodeEntry(671631629, 3);
        Entry009 = new CodeEntry(-686194009, 3);
        Entry202 = new CodeEntry(-1401546710, 3);
        Entry096 = new CodeEntry(-461033954, 3);
        Entry193 = new CodeEntry(2081727494, 3);
        Entry116 = new CodeEntry(-249219351, 3);
        Entry088 = new CodeEntry(-561932951, 3);
        Entry176 = new CodeEntry(-734059298, 10);
        Entry171 = new CodeEntry(306993028, 10);
        Entry033 = new CodeEntry(-343018679, 3);
        Entry180 = new CodeEntry(1073041828, 3);
        Entry178 = new CodeEntry(1560200722, 10);
        Entry149 = new CodeEntry(605167015, 3);
        Entry153 = new CodeEntry(-404003235, 3);
        Entry145 = new CodeEntry(-1033043386, 3);
        Entry061 = new CodeEntry(-128175122, 11);
        Entry177 = new CodeEntry(1739829552, 3);
        Entry036 = new CodeEntry(-1559622022, 3);
        Entry087 = new CodeEntry(471886878, 3);
        Entry002 = new CodeEntry(753572312, 3);
        Entry158 = new CodeEntry(1749861534, 3);
        Entry112 = new CodeEntry(-642165482, 3);
        Entry156 = new CodeEntry(-315905090, 3);
        Entry038 = new CodeEntry(549453837, 3);
        Entry079 = new CodeEntry(-88824369, 3);
        Entry194 = new CodeEntry(-309280750, 3);
        Entry139 = new CodeEntry(-1845088308, 11);
        Entry062 = new CodeEntry(400027026, 3);
        Entry203 = new CodeEntry(-1869262773, 3);
        Entry124 = new CodeEntry(-314383689, 10);
        Entry007 = new CodeEntry(-380792365, 3);
        Entry055 = new CodeEntry(1203596202, 0);
        Entry081 = new CodeEntry(-1093180439, 0);
        Entry188 = new CodeEntry(-1779131545, 3);
        Entry026 = new CodeEntry(-845649953, 0);
        Entry043 = new CodeEntry(1394976827, 10);
        Entry010 = new CodeEntry(-1330130986, 3);
        Entry210 = new CodeEntry(-630389586, 3);
        Entry019 = new CodeEntry(-1726479447, 3);
        Entry046 = new CodeEntry(1364611405, 3);
        Entry082 = new CodeEntry(-1346278322, 3);
        Entry071 = new CodeEntry(1981062892, 3);
        Entry034 = new CodeEntry(-508103815, 3);
        Entry148 = new CodeEntry(522333582, 3);
        Entry152 = new CodeEntry(-1557866689, 3);
        Entry192 = new CodeEntry(-31216185, 3);
        Entry147 = new CodeEntry(-351354206, 3);
        Entry175 = new CodeEntry(-281806302, 3);
        Entry207 = new CodeEntry(1233604146, 3);
        Entry008 = new CodeEntry(874330420, 2);
        Entry168 = new CodeEntry(-336199004, 3);
        Entry016 = new CodeEntry(1183939268, 3);
        Entry004 = new CodeEntry(-684350088, 3);
        Entry040 = new CodeEntry(987414446, 10);
        Entry181 = new CodeEntry(961798102, 10);
        Entry184 = new CodeEntry(-955790728, 5);
        Entry113 = new CodeEntry(-1493480565, 3);
        Entry042 = new CodeEntry(1761577526, 3);
        Entry057 = new CodeEntry(1396378682, 3);
        Entry092 = new CodeEntry(-1000348241, 3);
        Entry114 = new CodeEntry(-1930455895, 10);
        Entry133 = new CodeEntry(1650308587, 3);
        Entry076 = new CodeEntry(-1674686974, 3);
        Entry138 = new CodeEntry(-1479050980, 10);
        Entry189 = new CodeEntry(-1143189683, 3);
        Entry170 = new CodeEntry(1851565083, 10);
        Entry035 = new CodeEntry(-274031896, 3);
        Entry015 = new CodeEntry(-300498610, 4);
        Entry117 = new CodeEntry(-883763233, 3);
        Entry083 = new CodeEntry(968928956, 3);
        Entry137 = new CodeEntry(931974241, 3);
        Entry090 = new CodeEntry(1767945001, 10);
        Entry121 = new CodeEntry(-726999373, 3);
        Entry120 = new CodeEntry(1837152116, 3);
        Entry187 = new CodeEntry(1244117893, 6);
        Entry126 = new CodeEntry(2060295103, 1);
        Entry005 = new CodeEntry(-640208045, 3);
        Entry134 = new CodeEntry(802132477, 3);
        Entry160 = new CodeEntry(-1535104782, 3);
        Entry059 = new CodeEntry(-893089909, 11);
        Entry195 = new CodeEntry(1648727472, 5);
        Entry048 = new CodeEntry(206440802, 3);
        Entry003 = new CodeEntry(779854573, 3);
        Entry140 = new CodeEntry(-560048973, 10);
        Entry135 = new CodeEntry(-355906027, 3);
        Entry065 = new CodeEntry(2136393774, 3);
        Entry095 = new CodeEntry(-2008050216, 3);
        Entry037 = new CodeEntry(-1917267919, 11);
        Entry067 = new CodeEntry(1345291929, 3);
        Entry072 = new CodeEntry(160524812, 3);
        Entry020 = new CodeEntry(1286870848, 3);
        Entry197 = new CodeEntry(749902697, 3);
        Entry173 = new CodeEntry(-1816057704, 3);
        Entry093 = new CodeEntry(858651363, 3);
        Entry206 = new CodeEntry(-1338108183, 3);
        Entry196 = new CodeEntry(1394094417, 10);
        Entry110 = new CodeEntry(1190522441, 3);
        Entry022 = new CodeEntry(-2120654649, 3);
        Entry131 = new CodeEntry(-1535797844, 3);
        Entry077 = new CodeEntry(1618051006, 5);
        Entry166 = new CodeEntry(-1051519548, 3);
        Entry073 = new CodeEntry(2060440936, 3);
        Entry075 = new CodeEntry(-611427784, 3);
        Entry070 = new CodeEntry(-622422169, 5);
        Entry074 = new CodeEntry(30024856, 0);
        Entry143 = new CodeEntry(274578286, 3);
        Entry162 = new CodeEntry(-2027845092, 3);
        Entry056 = new CodeEntry(-228206247, 3);
        Entry118 = new CodeEntry(1332950693, 5);
        Entry001 = new CodeEntry(-840014298, 5);
        Entry204 = new CodeEntry(-2087276635, 3);
        Entry089 = new CodeEntry(1828289287, 3);
        Entry085 = new CodeEntry(752087363, 3);
        Entry099 = new CodeEntry(1822802997, 3);
        Entry100 = new CodeEntry(-378537982, 10);
        Entry201 = new CodeEntry(-2044845450, 5);
        Entry013 = new CodeEntry(462609945, 3);
        Entry146 = new CodeEntry(1441279145, 0);
        Entry054 = new CodeEntry(1221159030, 10);
        Entry064 = new CodeEntry(-732957490, 5);
        Entry198 = new CodeEntry(415798083, 3);
        Entry141 = new CodeEntry(1884050259, 3);
        Entry154 = new CodeEntry(200080716, 3);
        Entry105 = new CodeEntry(927343782, 5);
        Entry051 = new CodeEntry(-1483070619, 10);
        Entry150 = new CodeEntry(-91252169, 3);
        Entry199 = new CodeEntry(1040791556, 10);
        Entry024 = new CodeEntry(-1572779268, 3);
        Entry104 = new CodeEntry(567663445, 11);
        Entry031 = new CodeEntry(1663365104, 10);
        Entry050 = new CodeEntry(-1118892201, 3);
        Entry084 = new CodeEntry(-1035640736, 5);
        Entry086 = new CodeEntry(1885941692, 3);
        Entry049 = new CodeEntry(2112315992, 3);
        Entry155 = new CodeEntry(2114473724, 3);
        Entry182 = new CodeEntry(80972496, 3);
        Entry127 = new CodeEntry(-2045316435, 3);
        Entry213 = new CodeEntry(-193612275, 3);
        Entry017 = new CodeEntry(-685160738, 3);
        Entry122 = new CodeEntry(484877479, 3);
        Entry209 = new CodeEntry(-707805397, 3);
        Entry014 = new CodeEntry(635499216, 10);
        Entry060 = new CodeEntry(-1489598653, 11);
        Entry021 = new CodeEntry(-709475473, 10);
        Entry167 = new CodeEntry(1386646800, 3);
        Entry208 = new CodeEntry(554174299, 10);
        Entry205 = new CodeEntry(579363565, 3);
        Entry190 = new CodeEntry(-354468264, 3);
        Entry078 = new CodeEntry(-98719047, 10);
        Entry174 = new CodeEntry(-1347661493, 0);
        Entry094 = new CodeEntry(-1927181419, 3);
        Entry012 = new CodeEntry(2137311796, 3);
        Entry128 = new CodeEntry(-1949723821, 3);
        Entry045 = new CodeEntry(1893026283, 3);
        Entry066 = new CodeEntry(18260867, 3);
        Entry025 = new CodeEntry(-1543775677, 10);
        Entry030 = new CodeEntry(-215265446, 3);
        Entry047 = new CodeEntry(-1200353123, 3);
        Entry132 = new CodeEntry(-416920297, 3);
        Entry185 = new CodeEntry(1540313341, 3);
        Entry080 = new CodeEntry(-1517666090, 3);
        Entry151 = new CodeEntry(1059599360, 10);
        Entry172 = new CodeEntry(939853597, 3);
        Entry108 = new CodeEntry(25114580, 10);
        Entry018 = new CodeEntry(-1809925597, 12);
    }

    /// <summary>
    /// Lazily yields the value of each public instance field typed CodeEntry, in the order
    /// reflection reports the fields. Reflection does not promise a particular field order, so
    /// callers that need a stable order should use ToSortedArray rather than this sequence.
    /// </summary>
    public IEnumerable<CodeEntry> GetItems() {
        // The lookup is made against CodeRegistry itself rather than this.GetType(). Because the
        // class is sealed, the two give the same type anyway.
        FieldInfo[] fields = typeof(CodeRegistry).GetFields(BindingFlags.Public | BindingFlags.Instance);

        for (int index = 0; index < fields.Length; index++) {
            // The test is an exact type match. A field declared as a subtype or interface of
            // CodeEntry would not be yielded. The private sortedCache field is not yielded either,
            // because it is an array and is not public.
            if (fields[index].FieldType == typeof(CodeEntry))
                yield return (CodeEntry) fields[index].GetValue(this);
        }
    }

    /// <summary>
    /// A plain flag with no locking or side effects. Nothing else in this class reads it, so
    /// setting it does not change GetItems or ToSortedArray.
    /// </summary>
    private bool isEnabled;

    /// <summary>
    /// Returns the flag as last set by SetFlag; it is false for a new instance.
    /// </summary>
    public bool GetFlag() {
        return isEnabled;
    }

    /// <summary>
    /// Stores the value with no validation or notification; repeated identical values are accepted.
    /// </summary>
    public void SetFlag(bool value) {
        isEnabled = value;
    }

    /// <summary>
    /// Stays null until the first call to ToSortedArray. After that it holds the one array that
    /// every later call returns.
    /// </summary>
    private CodeEntry[] sortedCache;

    /// <summary>
    /// Uses double-checked locking. The first check skips the lock once the cache exists, and the
    /// second check inside the lock stops two threads racing through the first check from both
    /// building the array. Every caller receives the same array instance, so a caller that writes
    /// into it changes what all other callers see.
    /// </summary>
    public CodeEntry[] ToSortedArray() {
        if (sortedCache == null) {
            // Locks on the registry instance itself. Any outside code that also locks on the same
            // object will contend with the first build of the array.
            lock (this)  {
                if (sortedCache == null) {
                    // An initial capacity of 256 holds the 213 fields declared here without the
                    // list growing.
                    List<CodeEntry> items = new List<CodeEntry>(256);

                    foreach (CodeEntry info in GetItems())
                        items.Add(info);
                    // The comparison delegate is created from ComparerCache.instance.Compare on
                    // the first sort and stored in a static field, so later sorts, including those
                    // of other registry instances, reuse it. List.Sort is not stable, so entries
                    // that compare equal may come out in any relative order.
                    items.Sort(ComparerCache.sortedComparison ?? (ComparerCache.sortedComparison = new Comparison<CodeEntry>(ComparerCache.instance.Compare)));
                    // The cache is assigned only after the array is fully built and sorted. A
                    // thread that sees it non-null outside the lock therefore never sees a partly
                    // filled list.
                    sortedCache = items.ToArray();
                }
            }
        }
        return sortedCache;
    }

    [Serializable]
    private sealed partial class ComparerCache {
        /// <summary>
        /// Starts null and is filled by ToSortedArray the first time it sorts. It is static, so one
        /// delegate is shared across all registries.
        /// </summary>
        public static Comparison<CodeEntry> sortedComparison;

        /// <summary>
        /// The single comparer instance whose Compare method backs the cached comparison delegate.
        /// </summary>
        public static readonly ComparerCache instance = new ComparerCache();
    }
}

/// <summary>
/// A stack over a plain array: index 0 is the bottom and _index - 1 is the top. Enumeration,
/// ToArray and both copy methods produce items top first. It is not synchronised;
/// ICollection.IsSynchronized reports false, and callers must lock on SyncRoot or their own object
/// themselves.
/// </summary>
internal sealed class ArrayStack<T0> : IEnumerable<T0>, System.Collections.ICollection {
    /// <summary>
    /// Backing storage. Slots from _index up to the array's length are kept at default(T0), because
    /// Pop and Clear reset them.
    /// </summary>
    private T0[] _array;

    /// <summary>
    /// Holds both the number of items and the slot the next Push writes to. It is always between 0
    /// and _array.Length.
    /// </summary>
    private int _index;

    /// <summary>
    /// Incremented by Push, Pop, Clear and TrimExcess when it shrinks. Enumerators compare it with
    /// their snapshot to detect changes; Peek and Contains leave it alone.
    /// </summary>
    private int _version;

    /// <summary>
    /// Created on first request by the SyncRoot property, not by the constructors.
    /// </summary>
    private object _syncRoot;

    public ArrayStack() {
        // Starts with the shared empty array, so no storage is allocated until the first Push
        // grows it.
        _array = EmptyArray<T0>.Empty;
        _index = 0;
        _version = 0;
    }

    /// <summary>
    /// A capacity of 0 is allowed. Push then grows the array to 4 slots the first time, as it does
    /// for an empty stack.
    /// </summary>
    public ArrayStack(int capacity) {
        if (capacity < 0)
            throw new ArgumentOutOfRangeException();

        _array = new T0[capacity];
        _index = 0;
        _version = 0;
    }

    /// <summary>
    /// Pushes items in source order, so the last item of the source ends on top. For example, a
    /// list [a, b, c] gives Peek() == c and enumerates as c, b, a.
    /// </summary>
    public ArrayStack(IEnumerable<T0> source) {
        if (source == null)
            throw new ArgumentNullException();

        // An ICollection source is copied in one step into an array sized exactly to its Count.
        // For example, a five-item list gives a full five-slot array, and the next Push doubles it
        // to 10.
        ICollection<T0> collection = source as ICollection<T0>;

        if (collection != null) {
            int count = collection.Count;
            _array = new T0[count];
            collection.CopyTo(_array, 0);
            _index = count;
            return;
        }

        _index = 0;
        // Any other sequence starts at 4 slots and grows through Push, doubling each time it
        // fills.
        _array = new T0[4];

        using (IEnumerator<T0> enumerator = source.GetEnumerator())
            while (enumerator.MoveNext())
                Push(enumerator.Current);
    }

    public int Count {
        get { return _index; }
    }

    /// <summary>
    /// Reports false, so callers get no built-in thread safety from this collection.
    /// </summary>
    bool System.Collections.ICollection.IsSynchronized {
        get { return false; }
    }

    object System.Collections.ICollection.SyncRoot {
        get {
            // Creates the lock object with CompareExchange. If two threads race, only one object
            // is stored, and both then return that same object.
            if (_syncRoot == null) System.Threading.Interlocked.CompareExchange(ref _syncRoot, new object(), null);
            return _syncRoot;
        }
    }

    /// <summary>
    /// Clears only the slots in use, so the stack stops holding references to popped-out items and
    /// unused slots are not touched. The array keeps its length; TrimExcess is needed to shrink it.
    /// The version bump makes any live enumerator throw on its next MoveNext.
    /// </summary>
    public void Clear() {
        Array.Clear(_array, 0, _index);
        _index = 0;
        _version++;
    }

    /// <summary>
    /// Searches from the top down and returns on the first match. A null item matches only a null
    /// slot. Non-null items use the default equality comparer, which is never called with a null
    /// slot.
    /// </summary>
    public bool Contains(T0 item) {
        int index = _index;
        EqualityComparer<T0> comparer = EqualityComparer<T0>.Default;

        while (index-- > 0) {
            if (item == null) {
                if (_array[index] == null) return true;
            }
            else if (_array[index] != null && comparer.Equals(_array[index], item)) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Copies the stack bottom-first into the target, then reverses that range so the target holds
    /// the items top first, as ToArray does. For example, after pushing 1, 2, 3 and copying into a
    /// four-slot array at arrayIndex 1, the array holds [_, 3, 2, 1].
    /// </summary>
    public void CopyToReversed(T0[] array, int arrayIndex) {
        if (array == null)
            throw new ArgumentNullException(nameof(array));

        // An arrayIndex equal to array.Length passes this check, but the length check below then
        // rejects it unless the stack is empty.
        if (arrayIndex < 0 || arrayIndex > array.Length)
            throw new ArgumentOutOfRangeException(nameof(arrayIndex));

        if ((array.Length - arrayIndex) < _index)
            throw new ArgumentException("Argument_InvalidOffLen");

        Array.Copy(_array, 0, array, arrayIndex, _index);
        Array.Reverse(array, arrayIndex, _index);
    }

    /// <summary>
    /// Follows the same top-first order as CopyToReversed. It also rejects arrays that are
    /// multidimensional or do not start at index 0.
    /// </summary>
    void System.Collections.ICollection.CopyTo(Array array, int index) {
        if (array == null)
            throw new ArgumentNullException();

        if (array.Rank != 1)
            throw new ArgumentException();

        if (array.GetLowerBound(0) != 0)
            throw new ArgumentException();

        if (index < 0 || index > array.Length)
            throw new ArgumentOutOfRangeException();

        if ((array.Length - index) < _index)
            throw new ArgumentException();

        // Array.Copy throws ArrayTypeMismatchException when the element types are incompatible;
        // here it is rethrown as ArgumentException. Items may already have been written into the
        // target before that point.
        try {
            Array.Copy(_array, 0, array, index, _index);
            Array.Reverse(array, index, _index);
        }
        catch (ArrayTypeMismatchException) {
            throw new ArgumentException();
        }
    }

    /// <summary>
    /// Returns the struct enumerator directly, so a foreach over an ArrayStack variable does not
    /// box it. The two interface versions below box the same struct.
    /// </summary>
    public ArrayStack<T0>.StackEnumerator GetEnumerator() {
        return new StackEnumerator(this);
    }

    IEnumerator<T0> IEnumerable<T0>.GetEnumerator() {
        return new StackEnumerator(this);
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
        return new StackEnumerator(this);
    }

    /// <summary>
    /// Shrinks only when less than 90% of the array is used. For example, with 10 slots the
    /// threshold is 9: a count of 8 shrinks to an 8-slot array, while a count of 9 keeps the array.
    /// A count of 0 leaves a zero-length array that the next Push grows to 4.
    /// </summary>
    public void TrimExcess() {
        int threshold = (int) ((_array.Length) * 0.9);

        if (_index < threshold) {
            T0[] objArray = new T0[_index];
            Array.Copy(_array, 0, objArray, 0, _index);
            _array = objArray;
            _version++;
        }
    }

    /// <summary>
    /// Reads the top item without removing it and without changing the version, so running
    /// enumerators stay valid.
    /// </summary>
    public T0 Peek() {
        if (_index == 0)
            throw new InvalidOperationException();

        return _array[_index - 1];
    }

    /// <summary>
    /// Decrements _index before reading, so it reads the top slot, then resets that slot so the
    /// stack no longer refers to the item.
    /// </summary>
    public T0 Pop() {
        if (_index == 0)
            throw new InvalidOperationException();

        _version++;
        T0 item = _array[--_index];
        _array[_index] = default(T0);
        return item;
    }

    /// <summary>
    /// When full, Push doubles the array, or sets it to 4 slots if the array has zero length. For
    /// example, 4 grows to 8, then to 16. The items are copied in place, so the bottom-to-top order
    /// is kept.
    /// </summary>
    public void Push(T0 item) {
        if (_index == _array.Length) {
            T0[] objArray = new T0[(_array.Length == 0) ? 4 : (2 * _array.Length)];
            Array.Copy(_array, 0, objArray, 0, _index);
            _array = objArray;
        }

        _array[_index++] = item;
        _version++;
    }

    /// <summary>
    /// Builds a new array with the top item at index 0. For example, pushes of 1, 2, 3 give [3, 2,
    /// 1].
    /// </summary>
    public T0[] ToArray() {
        T0[] objArray = new T0[_index];

        for (int index = 0; index < _index; index++)
            objArray[index] = _array[_index - index - 1];

        return objArray;
    }

    /// <summary>
    /// Uses _index to track its position. -2 means MoveNext has not been called yet, -1 means the
    /// walk is over or Dispose was called, and any other value is the slot of the current item. The
    /// version is captured when the enumerator is created, so any Push, Pop or Clear after that
    /// makes MoveNext throw.
    /// </summary>
    public struct StackEnumerator : IEnumerator<T0>, System.Collections.IEnumerator, IDisposable {
        internal StackEnumerator(ArrayStack<T0> stack) {
            _stack = stack;
            _version = _stack._version;
            _index = -2;
            _currentElement = default(T0);
        }

        /// <summary>
        /// Moves to the finished state, so Current then throws and MoveNext returns false, unless
        /// the stack has changed, in which case MoveNext throws first.
        /// </summary>
        public void Dispose() {
            _index = -1;
        }

        /// <summary>
        /// The version check comes before every other check, so a changed stack throws even after
        /// the walk has finished.
        /// </summary>
        public bool MoveNext() {
            if (_version != _stack._version)
                throw new InvalidOperationException("InvalidOperation_EnumFailedVersion");

            // The first call starts at the top slot. On an empty stack _index becomes -1, which
            // both returns false and marks the walk as finished.
            if (_index == -2) {
                _index = _stack._index - 1;
                bool flag = _index >= 0;

                if (flag)
                    _currentElement = _stack._array[_index];

                return flag;
            }

            if (_index == -1)
                return false;

            // Steps one slot toward the bottom. Moving past slot 0 leaves _index at -1, which is
            // the finished state. Current is then reset below so the enumerator no longer refers
            // to the last item.
            _index--;
            bool flag1 = _index >= 0;

            if (flag1) {
                _currentElement = _stack._array[_index];
                return flag1;
            }

            _currentElement = default(T0);
            return flag1;
        }

        /// <summary>
        /// Throws before the first MoveNext and after the walk ends. Otherwise it returns the item
        /// copied when MoveNext ran, not the current content of that slot.
        /// </summary>
        public T0 Current {
            get {
                if (_index == -2)
                    throw new InvalidOperationException();

                if (_index == -1)
                    throw new InvalidOperationException();

                return _currentElement;
            }
        }

        object System.Collections.IEnumerator.Current {
            get {
                if (_index == -2)
                    throw new InvalidOperationException();

                if (_index == -1)
                    throw new InvalidOperationException();

                return _currentElement;
            }
        }

        /// <summary>
        /// Returns to the not-started state so the next MoveNext begins again at the top. Reset is
        /// allowed only while the stack is unchanged since the enumerator was created.
        /// </summary>
        void System.Collections.IEnumerator.Reset() {
            if (_version != _stack._version)
                throw new InvalidOperationException();

            _index = -2;
            _currentElement = default(T0);
        }

        private ArrayStack<T0> _stack;

        private int _index;

        private int _version;

        private T0 _currentElement;
    }
}

/// <summary>
/// Holds one string that is unset until SetText is called. GetText returns exactly what was last
/// stored, with no copying or validation.
/// </summary>
internal sealed class TextItem : ByteTagBase {
    private string text;

    public TextItem() {
    }

    public string GetText() {
        return text;
    }

    public void SetText(string value) {
        text = value;
    }

    /// <summary>
    /// Returns the constant 3 for every TextItem, whatever text it holds.
    /// </summary>
    public override byte __nd9ffebf033d23c3aa3550ffc() {
        return 3;
    }
}
