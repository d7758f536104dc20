// Stands in for the file saver of the CommunityToolkit.Maui package (not served here). Helpers/Helpers.cs calls
// FileSaver.Default.SaveAsync for "Save PDF". On Android the toolkit asks the user where to save; here it asks on the
// app's current page (a prompt, with the file under the device's Download folder as the suggestion) and writes the
// stream to the path the user names. A relative path is taken from the device's shared storage, a folder gets the
// file's own name.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Dispatching;

namespace CommunityToolkit.Maui.Storage
{
    public interface IFileSaver
    {
        Task<FileSaverResult> SaveAsync(string fileName, Stream stream, CancellationToken cancellationToken = default);
    }

    public record FileSaverResult(string FilePath, Exception Exception);

    public class FileSaveException : Exception
    {
        public FileSaveException(string message) : base(message)
        {
        }
    }

    public static class FileSaver
    {
        public static IFileSaver Default { get; } = new FileSaverImplementation();
    }

    sealed class FileSaverImplementation : IFileSaver
    {
        public async Task<FileSaverResult> SaveAsync(string fileName, Stream stream, CancellationToken cancellationToken = default)
        {
            try
            {
                var shared = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
                var answer = await AskUser(fileName, Path.Combine("Download", fileName));
                cancellationToken.ThrowIfCancellationRequested();
                if (string.IsNullOrWhiteSpace(answer))
                    throw new FileSaveException("Operation cancelled.");

                var path = Path.IsPathRooted(answer) ? answer : Path.Combine(shared, answer);
                if (Directory.Exists(path) || answer.EndsWith("/") || answer.EndsWith("\\"))
                    path = Path.Combine(path, fileName);
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));

                if (stream.CanSeek)
                    stream.Position = 0;
                using (var file = File.Create(path))
                    await stream.CopyToAsync(file, cancellationToken);
                return new FileSaverResult(Path.GetFullPath(path), null);
            }
            catch (Exception ex)
            {
                return new FileSaverResult(null, ex);
            }
        }

        /// <summary>The path the user names on the topmost page, or null when they cancel.</summary>
        static Task<string> AskUser(string fileName, string suggestion)
        {
            var page = Application.Current?.Windows.FirstOrDefault()?.Page
                ?? throw new FileSaveException("There is no page to ask where to save " + fileName + ".");
            page = page.Navigation.ModalStack.LastOrDefault() ?? page;
            return page.Dispatcher.DispatchAsync(() => page.DisplayPromptAsync("Save as", "Where should " + fileName + " be saved?",
                "Save", "Cancel", initialValue: suggestion));
        }
    }
}
