/*
 * Declares part of an internal class holding private state and a set of byte constants numbered 0
 * through 12. Its constructor stores the given options, list and integers in fields, and derives a
 * byte count from the first integer.
 */
using System.Collections.Generic;

namespace Mivoza.Pdf.Pcl
{
	internal partial class MenuItemTable
	{
		private const int syncObjectAvailable = 1;
		private const byte outputLength = 0;
		private const byte namesEnabled = 1;
		private const byte parentFilter = 2;
		private const byte values = 3;
		private const byte previousVariable = 4;
		private const byte outputMap = 5;
		private const byte idHandle = 6;
		private const byte versionInstance = 7;
		private const byte colorSet = 8;
		private const byte childName = 9;
		private const byte previousOptions = 10;
		private const byte parentSession = 11;
		private const byte valuesSet = 12;

		/// <summary>
		/// After the constructor runs, only six of these fields hold its arguments; the rest keep
		/// their defaults of zero, null or false.
		/// </summary>
		private int logInitialized;
		private int parentMessage;
		private int cancelSet;
		private List<byte[]> nextNode;
		private int firstWrapper;
		private int idCache;
		private byte[] pathInitialized;
		private MenuItemTable.BitmapToken timerPosition;
		private int activeData;
		private int nextNames;
		private int syncObjectDisposed;
		private int[] rootFilter;
		private int namesCount;
		private int wrapperInitialized;
		private int activeWindow;
		private int childVariable;
		private int keywordsPosition;
		private int cancelToken;
		private int filterID;
		private bool outputToken;
		private byte[] filterPosition;
		private int urlHeader;
		private int pathLength;
		private int captionDisposed;
		private byte[] nextUserData;
		private int cancelCache;
		private ComponentOptions addressMap;
		private ComponentOptions activeCaption;
		private int userDataAvailable;
		private int userDataList;
		private byte[] addressToken;

		#region Constructors
		/// <summary>
		/// Parameter names shadow the constants of the same names, so inside this body they mean
		/// the arguments. The list is stored by reference, so the caller's later changes to it show
		/// here.
		/// </summary>
		internal MenuItemTable(ComponentOptions syncObjectAvailable, int outputLength, int namesEnabled, int parentFilter, List<byte[]> values, int previousVariable)
		{
			this.activeCaption = syncObjectAvailable;
			this.logInitialized = outputLength;
			this.parentMessage = namesEnabled;
			this.cancelSet = parentFilter;
			this.nextNode = values;
			this.firstWrapper = previousVariable;

			// Rounds a bit count up to whole bytes: 10 gives 17 / 8 = 2, 16 gives 2, and 0 gives
			// 0.
			this.idCache = (outputLength + 7) / 8;
		}
		#endregion
	}
}
