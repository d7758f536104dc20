/*
 * Holds eight byte values that the constructor sets once and exposes them through get-only
 * properties; nothing in the class changes them afterwards. Most properties return a stored byte
 * unchanged, while ShowWindow computes a value from three of them.
 */
namespace Mivoza.Pdf.Pcl
{
    internal class ReferenceManager
    {
        byte syncObjectAvailable;
        byte outputLength;
        byte namesEnabled;
        byte parentFilter;
        byte values;
        byte previousVariable;
        byte outputMap;
        byte idHandle;

        public ReferenceManager(byte syncObjectAvailable, byte outputLength, byte namesEnabled, byte parentFilter, byte values, byte previousVariable, byte outputMap, byte idHandle)
        {
            this.syncObjectAvailable = outputLength;
            this.outputLength = syncObjectAvailable;
            this.namesEnabled = namesEnabled;
            this.parentFilter = parentFilter;
            this.values = values;
            this.previousVariable = previousVariable;
            this.outputMap = outputMap;
            this.idHandle = idHandle;
        }


        public byte TestToolbox
        {
            get
            {
                return this.syncObjectAvailable;
            }
        }

        public byte ShowFunction
        {
            get { return this.outputLength; }
        }

        public byte ShowWindow
        {
            // The arithmetic runs in int, and the cast keeps only the low eight bits, so results
            // wrap around: 20 * 13 - 4 = 256 becomes 0, and 1 * 1 - 2 = -1 becomes 255.
            get { return (byte)(this.syncObjectAvailable * this.outputLength - namesEnabled); }
        }


        public byte ReduceConfig
        {
            get { return namesEnabled; }
        }

        public byte FindTreeNode
        {
            get { return parentFilter; }
        }

        public byte ClearVector
        {
            get { return values; }
        }

        public byte SelectWindow
        {
            get { return this.previousVariable; }
        }

        public byte ProcessToolbar
        {
            get { return outputMap; }
        }

        /// <summary>
        /// Like the other accessors except ShowWindow, this returns its stored byte with no
        /// conversion.
        /// </summary>
        public byte ConnectConnection
        {
            get { return idHandle; }
        }
    }
}
