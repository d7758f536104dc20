/*
 * Internal contract of two int properties, parameterless methods that return a byte, short, int,
 * long or double, and void methods, most of which take a single int, long, double or byte.
 */
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics.Operators;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.Text;
using Mivoza.Pdf.Core.Xml;

namespace Mivoza.Pdf.Pcl
{
    internal interface DriveDesigner
    {
        int ShowFunction { get; }

        int ShowWindow { get; }

        byte ReduceConfig();
        
        byte FindTreeNode();

        short ClearVector();
        
        int SelectWindow();
        
        int ProcessToolbar();
        
        long ConnectConnection();
        
        long BuildOutline();
        
        double QuoteOptions();

        double ConnectResource();
        
        /// <summary>
        /// LoadDrive is the only method with a parameter that also returns a value.
        /// </summary>
        int LoadDrive(int syncObjectAvailable);
        
        void CloneVector(int syncObjectAvailable);

        void JoinTreeNode(int syncObjectAvailable);
        
        void CleanIcon(int syncObjectAvailable);

        void HideAssembly(long syncObjectAvailable);

        void EnableClient(double syncObjectAvailable);

        void ClearXmlFile(double syncObjectAvailable);

        /// <summary>
        /// TestSymbol and AddForm take nothing and return nothing.
        /// </summary>
        void TestSymbol();

        void AddForm();
        
        int LoadRegistry();

        void UncheckConfig(int syncObjectAvailable);

        byte SearchNode();
        
        /// <summary>
        /// ProcessComponent takes a byte array and two ints; it is the only member with an array
        /// parameter.
        /// </summary>
        void ProcessComponent(byte[] syncObjectAvailable, int outputLength, int namesEnabled);
        
        void NavigateEmulator(byte syncObjectAvailable);
    }
}
