/*
 * Internal contract made up only of signatures: six read-only int properties, many int-to-int
 * operations taking one to three arguments, and a few members that return AssistantDictionary or
 * DriveSerializer. Its meaning lies wholly in the implementing type.
 */
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Encodings;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Graphics.OptionalContent;

namespace Mivoza.Pdf.Pcl
{
    internal interface ActivatorResolver
    {
        int EnableMenuItem { get; }

        int BatchBuildControl { get; }

        int ToggleSelection { get; }

        int AddPackage { get; }

        int ChangeMemory { get; }

        int ReplaceStream { get; }

        /// <summary>
        /// Six single-int operations, each returning an int.
        /// </summary>
        int RebuildTextFile(int syncObjectAvailable);

        int AttachActivator(int syncObjectAvailable);

        int OpenTemplate(int syncObjectAvailable);

        int SaveDisk(int syncObjectAvailable);

        int AllocatePackage(int syncObjectAvailable);

        int ProcessCommand(int syncObjectAvailable);

        int EditXmlFile(int syncObjectAvailable, int outputLength, int namesEnabled);

        int LoadActivity(int syncObjectAvailable, int outputLength, int namesEnabled);

        int AddWindow(int syncObjectAvailable, int outputLength);

        int SaveAssembly(int syncObjectAvailable, int outputLength);

        /// <summary>
        /// RebuildDirectory returns nothing, unlike its two-int neighbours, so any effect it has
        /// lands on the implementer's state.
        /// </summary>
        void RebuildDirectory(int syncObjectAvailable, int outputLength);

        void CloneRegistry();

        AssistantDictionary CheckConnection(AssistantDictionary syncObjectAvailable);

        int BuildNode(int syncObjectAvailable, int outputLength);

        int DetachMethod(int syncObjectAvailable, int outputLength);

        int ConnectVector(int syncObjectAvailable);

        int Resolve(int syncObjectAvailable);

        /// <summary>
        /// PublishAssembly is overloaded: one form maps an AssistantDictionary to another, the
        /// other takes nothing and returns an int, and the arguments decide which one runs.
        /// </summary>
        AssistantDictionary PublishAssembly(AssistantDictionary syncObjectAvailable);

        int PublishAssembly();

        /// <summary>
        /// RebuildDisk is the only member that returns DriveSerializer.
        /// </summary>
        DriveSerializer RebuildDisk(int syncObjectAvailable, int outputLength);
    }
}
