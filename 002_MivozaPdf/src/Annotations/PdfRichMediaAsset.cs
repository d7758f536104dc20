using System;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents asset referenced in the PDF RichMediaContent or RichMediaInstance dictionary.
	/// </summary>
	public class PdfRichMediaAsset
	{
		private PdfFileSpecification _coreObject;
		private string _assetName;

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfRichMediaAsset"/> class.
		/// </summary>
		public PdfRichMediaAsset()
		{
			// The wrapper chain is built up front so AssetData and MimeType can dereference
			// EmbeddedFile.EmbeddedStream without null checks.
			_coreObject = new PdfFileSpecification();
			_coreObject.EmbeddedFile = new PdfEmbeddedFileDictionary();
			_coreObject.EmbeddedFile.FileStream = new PdfEmbeddedFileStream();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfRichMediaAsset"/> class based on asset name.
		/// </summary>
		/// <param name="assetName">Name of the embedded asset.</param>
		/// <param name="assetData">Asset data.</param>
		public PdfRichMediaAsset(string assetName, byte[] assetData)
			: this()
		{
			AssetName = assetName;
			AssetData = assetData;
		}

		/// <summary>
		/// Wraps an asset already present in a parsed document; the name comes from the name tree
		/// key, not from the dictionary.
		/// </summary>
		internal PdfRichMediaAsset(string assetName, PdfCosDictionary streamDict)
		{
			_coreObject = new PdfFileSpecification(streamDict);
			this.AssetName = assetName;
		}

		internal PdfFileSpecification CoreObject
		{
			get { return _coreObject; }
			set { _coreObject = value; }
		}

		/// <summary>
		/// Gets or sets name of the asset.
		/// </summary>
		public string AssetName
		{
			get { return _assetName; }
			set 
			{
				// Null and empty names are both rejected, because a name tree entry needs a
				// non-empty key.
				if (string.IsNullOrEmpty(value)) 
				{
                    throw new ArgumentNullException("AssetName cannot be empty.");
				}
				_assetName = value; 
			}
		}

		/// <summary>
		/// Gets or sets asset data (swf content, for example).
		/// </summary>
		public byte[] AssetData
		{
			get { return _coreObject.EmbeddedFile.FileStream.Data; }
			set 
			{
				if (value == null) { throw new ArgumentNullException(); }
				// The byte array is handed to the stream as given; callers should not reuse it
				// after assigning.
				_coreObject.EmbeddedFile.FileStream.Data = value; 
			}
		}

		/// <summary>
		/// Gets or sets MIME type of asset data (application/x-shockwave-flash, for example).
		/// </summary>
		public string MimeType
		{
			get { return _coreObject.EmbeddedFile.FileStream.MimeType; }
			set 
			{
				if (string.IsNullOrEmpty(value)) { throw new ArgumentNullException("MimeType", "MimeType cannot be null or empty."); }
				_coreObject.EmbeddedFile.FileStream.MimeType = value;
			}
		}
	}
}
