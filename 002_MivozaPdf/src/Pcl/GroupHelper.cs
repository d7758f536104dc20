/*
 * Builds a PDF image stream from one TIFF image frame whose directory entries are held in a map
 * keyed by WindowManager values. Each entry's ListDirectory is a value count. When that count is
 * 1, ProcessAspect is the value itself; otherwise it is a file offset where the values are read.
 * Before UncheckConfig runs, the map must be filled through ClearVector, and TestSymbol, AddForm
 * and LoadRegistry must have set colorMap, bitsPerSample and extraSamples, because
 * CreateImageStream reads these fields as they stand. In eager mode CleanIcon must also have
 * loaded the strips, which CreateImageStream decodes, splits into color and alpha, and re-encodes
 * with Flate or CCITT. In lazy mode only the dictionaries are built, and the WriteImageData and
 * WriteMaskData callbacks later stream the strips from the reader using the compression,
 * photometric and predictor values that UncheckConfig stored.
 */
using System.IO;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Filters;
using Mivoza.Pdf.Imaging;
using Mivoza.Pdf.Imaging.Tiff;
using System;
using System.Collections.Generic;

namespace Mivoza.Pdf.Pcl
{
	internal class GroupHelper
	{
		/// <summary>
		/// Directory entries of the frame, keyed by tag; filled from outside through ClearVector
		/// and only read here.
		/// </summary>
		Dictionary<WindowManager, AssistantDesigner> directories;

		/// <summary>
		/// Palette as interleaved RGB byte triples, built by TestSymbol from planar 16-bit red,
		/// green and blue tables.
		/// </summary>
		byte[] colorMap = null;
		/// <summary>
		/// One element per sample per pixel; its Length is used as the sample count, for example as
		/// Colors and as the stride in ExtractAlpha.
		/// </summary>
		uint[] bitsPerSample = null;
		/// <summary>
		/// Non-null means the pixels carry an extra sample that is split off as the alpha mask in
		/// both eager and lazy paths.
		/// </summary>
		uint[] extraSamples = null;

		BinaryStreamReader reader;
		/// <summary>
		/// When true, no pixel data is decoded up front; the image and mask streams get their bytes
		/// later from WriteImageData and WriteMaskData.
		/// </summary>
		bool lazyLoad = false;

		/// <summary>
		/// Parallel to stripByteCounts, index by index; set by ReadStripLocations and null when the
		/// entries are missing, out of range or of different lengths.
		/// </summary>
		uint[] stripOffsets = null;
		uint[] stripByteCounts = null;

		/// <summary>
		/// Raw strip bytes loaded by ReadStrips; these are the only pixel data CreateImageStream
		/// decodes in eager mode.
		/// </summary>
		List<byte[]> strips;
		/// <summary>
		/// Filled by HideAssembly from the other offset/count pair, and exposed only through
		/// ProcessToolbar.
		/// </summary>
		List<byte[]> tiles;

		/// <summary>
		/// Set by UncheckConfig and read again by the lazy callbacks, so they follow the same case
		/// as the dictionary already written.
		/// </summary>
		ComponentOptions compression;
		OutlineTree photometricInterpretation;
		int predictor;
		/// <summary>
		/// Set by ExtractAlpha when any alpha byte differs from 255; it decides whether an eager
		/// image gets an SMask.
		/// </summary>
		bool maskHasAlpha = false;

		internal GroupHelper(BinaryStreamReader reader, bool lazyLoad)
		{
			this.reader = reader;
			this.lazyLoad = lazyLoad;

			this.directories = new Dictionary<WindowManager, AssistantDesigner>();
			this.strips = new List<byte[]>();
			this.tiles = new List<byte[]>();
		}

		internal Dictionary<WindowManager, AssistantDesigner> ClearVector
		{
			get
			{
				return this.directories;
			}
		}

		internal List<byte[]> SelectWindow
		{
			get
			{
				return this.strips;
			}
		}

		internal List<byte[]> ProcessToolbar
		{
			get
			{
				return this.tiles;
			}
		}

		internal byte[] ConnectConnection
		{
			get
			{
				return this.colorMap;
			}
			set
			{
				this.colorMap = value;
			}
		}

		internal uint[] BuildOutline
		{
			get
			{
				return this.bitsPerSample;
			}
			set
			{
				this.bitsPerSample = value;
			}
		}

		internal uint[] QuoteOptions
		{
			get
			{
				return this.extraSamples;
			}
			set
			{
				this.extraSamples = value;
			}
		}

		/// <summary>
		/// Image width as stored in the namesEnabled entry, or -1 when that entry is absent; it
		/// supplies /Width, the CCITT columns and the per-row pixel counts.
		/// </summary>
		internal int ConnectResource
		{
			get
			{
				int width = -1;

				if (this.directories.ContainsKey(WindowManager.namesEnabled))
				{
					AssistantDesigner directory = this.directories[WindowManager.namesEnabled];
					width = (int)(directory.ProcessAspect);
				}

				return width;
			}
		}

		/// <summary>
		/// Image height from the parentFilter entry, or -1 when absent; it supplies /Height and the
		/// row count for the CCITT encoders.
		/// </summary>
		internal int LoadDrive
		{
			get
			{
				int height = -1;

				if (this.directories.ContainsKey(WindowManager.parentFilter))
				{
					AssistantDesigner directory = this.directories[WindowManager.parentFilter];
					height = (int)(directory.ProcessAspect);
				}

				return height;
			}
		}

		internal int CloneVector
		{
			get
			{
				int bitsPerPixel = -1;

				if (this.directories.ContainsKey(WindowManager.lineLength))
				{
					AssistantDesigner directory = this.directories[WindowManager.lineLength];
					bitsPerPixel = (int)(directory.ProcessAspect);
				}

				return bitsPerPixel;
			}
		}

		internal int JoinTreeNode
		{
			get
			{
				int samplesPerPixel = -1;

				if (this.directories.ContainsKey(WindowManager.rootTimer))
				{
					AssistantDesigner directory = this.directories[WindowManager.rootTimer];
					samplesPerPixel = (int)(directory.ProcessAspect);
				}

				return samplesPerPixel;
			}
		}

		/// <summary>
		/// Only one source is loaded: the activeNames/childPath pair fills tiles and wins when both
		/// pairs exist, while the parentMessage/idCache pair fills strips. With neither pair
		/// present, nothing is loaded.
		/// </summary>
		internal void CleanIcon()
		{
			if (this.directories.ContainsKey(WindowManager.activeNames) && this.directories.ContainsKey(WindowManager.childPath))
			{
				this.HideAssembly();
			}
			else if (this.directories.ContainsKey(WindowManager.parentMessage) && this.directories.ContainsKey(WindowManager.idCache))
			{
				this.ReadStrips();
			}
		}

		/// <summary>
		/// Reads the offset and count arrays for the activeNames/childPath pair and then the byte
		/// block each pair of values points at. It stops at the first entry that does not fit in
		/// the stream or reads short, so tiles may hold only a prefix of the blocks.
		/// </summary>
		internal void HideAssembly()
		{
			if (this.directories.ContainsKey(WindowManager.activeNames) && this.directories.ContainsKey(WindowManager.childPath))
			{
				AssistantDesigner offsetsDirectory = this.directories[WindowManager.activeNames];
				// Rejects counts below zero and multi-value entries whose value area would run
				// past the end of the stream, before any array of that size is allocated.
				if (!this.EntriesFitInStream(offsetsDirectory))
				{
					return;
				}
				uint[] stripOffsetsMap = new uint[offsetsDirectory.ListDirectory];

				// A single value is stored inline in the entry, so no seek is done.
				if (stripOffsetsMap.Length == 1)
				{
					stripOffsetsMap[0] = offsetsDirectory.ProcessAspect;
				}
				else
				{
					this.reader.ListDirectory.Seek(offsetsDirectory.ProcessAspect, SeekOrigin.Begin);

					for (int i = 0; i < stripOffsetsMap.Length; i++)
					{
						// The field type chooses the reader call for each element, so one entry
						// can hold either value width.
						if (offsetsDirectory.CopyMemory == TiffFieldType.namesEnabled)
						{
							stripOffsetsMap[i] = this.reader.ProcessAspect();
						}
						else
						{
							stripOffsetsMap[i] = this.reader.UncheckDirectory();
						}
					}
				}

				var countsDirectory = this.directories[WindowManager.childPath];
				if (!this.EntriesFitInStream(countsDirectory))
				{
					return;
				}
				uint[] stripByteCountsMap = new uint[countsDirectory.ListDirectory];

				if (stripByteCountsMap.Length == 1)
				{
					stripByteCountsMap[0] = countsDirectory.ProcessAspect;
				}
				else
				{
					this.reader.ListDirectory.Seek(countsDirectory.ProcessAspect, SeekOrigin.Begin);

					for (int i = 0; i < stripByteCountsMap.Length; i++)
					{
						if (countsDirectory.CopyMemory == TiffFieldType.namesEnabled)
						{
							stripByteCountsMap[i] = this.reader.ProcessAspect();
						}
						else
						{
							stripByteCountsMap[i] = this.reader.UncheckDirectory();
						}
					}
				}

				// Mismatched array lengths are not paired up; nothing is added to tiles.
				if (stripByteCountsMap.Length != stripOffsetsMap.Length)
				{
					return;
				}
				else
				{
					for (int i = 0; i < stripOffsetsMap.Length; i++)
					{
						if (!this.FitsInStream(stripOffsetsMap[i], stripByteCountsMap[i]))
						{
							return;
						}
						byte[] stripBytes = new byte[stripByteCountsMap[i]];
						this.reader.ListDirectory.Seek(stripOffsetsMap[i], SeekOrigin.Begin);
						// Stream.Read may return fewer bytes than asked, and a short read ends the
						// loading instead of adding a partly filled block.
						int readed = this.reader.ListDirectory.Read(stripBytes, 0, stripBytes.Length);
						if (readed != stripBytes.Length)
						{
							return;
						}
						this.tiles.Add(stripBytes);
					}
				}
			}
		}

		/// <summary>
		/// Fills stripOffsets and stripByteCounts from the parentMessage and idCache entries
		/// without reading the strip data. It is shared by ReadStrips and the lazy callbacks. On
		/// any failure it nulls stripOffsets, which is the field every caller checks.
		/// </summary>
		void ReadStripLocations()
		{
			if (this.directories.ContainsKey(WindowManager.parentMessage) && this.directories.ContainsKey(WindowManager.idCache))
			{
				AssistantDesigner offsetsDirectory = this.directories[WindowManager.parentMessage];
				if (!this.EntriesFitInStream(offsetsDirectory))
				{
					this.stripOffsets = null;
					return;
				}
				this.stripOffsets = new uint[offsetsDirectory.ListDirectory];

				if (this.stripOffsets.Length == 1)
				{
					this.stripOffsets[0] = offsetsDirectory.ProcessAspect;
				}
				else
				{
					this.reader.ListDirectory.Seek(offsetsDirectory.ProcessAspect, SeekOrigin.Begin);

					for (int i = 0; i < this.stripOffsets.Length; i++)
					{
						if (offsetsDirectory.CopyMemory == TiffFieldType.namesEnabled)
						{
							this.stripOffsets[i] = this.reader.ProcessAspect();
						}
						else
						{
							this.stripOffsets[i] = this.reader.UncheckDirectory();
						}
					}
				}

				var countsDirectory = this.directories[WindowManager.idCache];
				if (!this.EntriesFitInStream(countsDirectory))
				{
					this.stripOffsets = null;
					return;
				}
				this.stripByteCounts = new uint[countsDirectory.ListDirectory];

				if (this.stripByteCounts.Length == 1)
				{
					this.stripByteCounts[0] = countsDirectory.ProcessAspect;
				}
				else
				{
					this.reader.ListDirectory.Seek(countsDirectory.ProcessAspect, SeekOrigin.Begin);

					for (int i = 0; i < this.stripByteCounts.Length; i++)
					{
						if (countsDirectory.CopyMemory == TiffFieldType.namesEnabled)
						{
							this.stripByteCounts[i] = this.reader.ProcessAspect();
						}
						else
						{
							this.stripByteCounts[i] = this.reader.UncheckDirectory();
						}
					}
				}

				// For example, three offsets and two counts leave stripOffsets null, so no strip
				// is read.
				if (this.stripByteCounts.Length != this.stripOffsets.Length)
				{
					this.stripOffsets = null;
				}
			}
		}

		/// <summary>
		/// Eager strip loading: it reads the locations, then copies each strip into its own array
		/// in order. Like HideAssembly, it keeps the strips read so far when one is out of range or
		/// short.
		/// </summary>
		void ReadStrips()
		{
			this.ReadStripLocations();

			if (this.stripOffsets != null)
			{
				// read strip
				for (int i = 0; i < this.stripOffsets.Length; i++)
				{
					// The check comes before allocation, so a byte count larger than the file
					// never allocates a buffer.
					if (!this.FitsInStream(this.stripOffsets[i], this.stripByteCounts[i]))
					{
						return;
					}
					byte[] stripBytes = new byte[this.stripByteCounts[i]];
					this.reader.ListDirectory.Seek(this.stripOffsets[i], SeekOrigin.Begin);
					int readed = this.reader.ListDirectory.Read(stripBytes, 0, stripBytes.Length);
					if (readed != stripBytes.Length)
					{
						return;
					}
					this.strips.Add(stripBytes);
				}
			}
		}

		/// <summary>
		/// Checks that [offset, offset + length) lies inside the reader's stream. The length is
		/// compared against the remaining bytes, so no sum is formed. With a stream of 1000 bytes,
		/// offset 900 and length 100 pass, while length 101 fails.
		/// </summary>
		private bool FitsInStream(long offset, long length)
		{
			long streamLength = this.reader.ListDirectory.Length;
			return offset >= 0 && length >= 0 && offset <= streamLength && length <= streamLength - offset;
		}

		/// <summary>
		/// For more than one value it checks that at least 2 bytes per value fit from the entry's
		/// offset. Counts of 0 or 1 need no stream data because the value, if any, is inline.
		/// </summary>
		private bool EntriesFitInStream(AssistantDesigner directory)
		{
			int count = directory.ListDirectory;
			if (count < 0)
			{
				return false;
			}
			return count <= 1 || this.FitsInStream(directory.ProcessAspect, 2L * count);
		}

		/// <summary>
		/// Builds colorMap when the addressToken entry exists. The file holds every red value, then
		/// every green value, then every blue value, and these are interleaved here into RGB
		/// triples.
		/// </summary>
		internal void TestSymbol()
		{
			if (this.directories.ContainsKey(WindowManager.addressToken))
			{
				AssistantDesigner colorMapDirectory = this.directories[WindowManager.addressToken];

				// The array is as long as the entry's count, so for a count of 768 it holds 256
				// triples.
				this.colorMap = new byte[colorMapDirectory.ListDirectory];

				int valuesCount = colorMapDirectory.ListDirectory / 3; // 3 - size (short red[], short green[], short blue[])

				this.reader.ListDirectory.Seek(colorMapDirectory.ProcessAspect, SeekOrigin.Begin);

				for (int i = 0; i < valuesCount; i++)
				{
					short red = this.reader.InsertMethod();
					// The cast to ushort turns a negative short back into its unsigned 16-bit
					// value (-1 becomes 65535), and the value is then scaled and rounded to
					// 0..255. For example, 65535 gives 255.5 and then 255, and 32768 gives about
					// 128.002 and then 128.
					this.colorMap[3 * i] = (byte)((255 * (ushort)red / 65535d) + 0.5);
				}

				for (int i = 0; i < valuesCount; i++)
				{
					short green = this.reader.InsertMethod();
					this.colorMap[3 * i + 1] = (byte)((255 * (ushort)green / 65535d) + 0.5);
				}

				for (int i = 0; i < valuesCount; i++)
				{
					short blue = this.reader.InsertMethod();
					this.colorMap[3 * i + 2] = (byte)((255 * (ushort)blue / 65535d) + 0.5);
				}
			}
		}

		/// <summary>
		/// Fills bitsPerSample from the values entry, either from a single inline value or by
		/// reading the count of values at the entry's offset. UncheckDirectory is used when the
		/// field type is outputLength, and ProcessAspect otherwise.
		/// </summary>
		internal void AddForm()
		{
			if (this.directories.ContainsKey(WindowManager.values))
			{
				AssistantDesigner sampleFormatDirectory = this.directories[WindowManager.values];

				if (sampleFormatDirectory.ListDirectory == 1)
				{
					this.bitsPerSample = new uint[1];
					this.bitsPerSample[0] = sampleFormatDirectory.ProcessAspect;
				}
				else
				{
					this.reader.ListDirectory.Seek(sampleFormatDirectory.ProcessAspect, SeekOrigin.Begin);
					this.bitsPerSample = new uint[sampleFormatDirectory.ListDirectory];

					for (int i = 0; i < sampleFormatDirectory.ListDirectory; i++)
					{
						if (sampleFormatDirectory.CopyMemory == TiffFieldType.outputLength)
						{
							this.bitsPerSample[i] = this.reader.UncheckDirectory();
						}
						else
						{
							this.bitsPerSample[i] = this.reader.ProcessAspect();
						}
					}
				}
			}
		}

		/// <summary>
		/// Same reading scheme as AddForm, but for the managerCache entry into extraSamples. A
		/// non-null result turns on alpha splitting in the eager and lazy paths.
		/// </summary>
		internal void LoadRegistry()
		{
			if (this.directories.ContainsKey(WindowManager.managerCache))
			{
				AssistantDesigner extraSamplesDirectory = this.directories[WindowManager.managerCache];

				if (extraSamplesDirectory.ListDirectory == 1)
				{
					this.extraSamples = new uint[1];
					this.extraSamples[0] = extraSamplesDirectory.ProcessAspect;
				}
				else
				{
					this.reader.ListDirectory.Seek(extraSamplesDirectory.ProcessAspect, SeekOrigin.Begin);
					this.extraSamples = new uint[extraSamplesDirectory.ListDirectory];

					for (int i = 0; i < extraSamplesDirectory.ListDirectory; i++)
					{
						if (extraSamplesDirectory.CopyMemory == TiffFieldType.outputLength)
						{
							this.extraSamples[i] = this.reader.UncheckDirectory();
						}
						else
						{
							this.extraSamples[i] = this.reader.ProcessAspect();
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds the image stream and its color space. The colorspace entry is required and makes
		/// the call throw when absent. The compression entry defaults to syncObjectAvailable and
		/// the predictor entry defaults to 1. All three are kept in fields so the lazy callbacks
		/// decode the same way later.
		/// </summary>
		internal PdfCosStream UncheckConfig(bool streamOption)
		{
			AssistantDesigner photometricInterpretationDirectory = null;
			this.photometricInterpretation = OutlineTree.syncObjectAvailable;

			if (!this.directories.ContainsKey(WindowManager.outputMap))
			{
				throw new TiffDecodeException("Invalid TIFF frame, unknown colorspace.");
			}
			else
			{
				photometricInterpretationDirectory = this.directories[WindowManager.outputMap];
				this.photometricInterpretation = (OutlineTree)(int)(photometricInterpretationDirectory.ProcessAspect);
			}

			this.compression = ComponentOptions.syncObjectAvailable;
			if (this.directories.ContainsKey(WindowManager.previousVariable))
			{
				AssistantDesigner t4OptionsDirectory = this.directories[WindowManager.previousVariable];
				this.compression = (ComponentOptions)(int)(t4OptionsDirectory.ProcessAspect);
			}

			this.predictor = 1;
			if (this.directories.ContainsKey(WindowManager.activeCaption))
			{
				AssistantDesigner directory = this.directories[WindowManager.activeCaption];
				this.predictor = (int)(directory.ProcessAspect);
			}

			// The stream is built before the switch below, so the /ColorSpace chosen here is set
			// on the finished dictionary.
			PdfCosStream tiffFrame = this.CreateImageStream(this.compression, this.predictor, this.photometricInterpretation, streamOption);

			switch (this.photometricInterpretation)
			{
				case OutlineTree.syncObjectAvailable: // white is zero
				case OutlineTree.outputLength: // black is zero
					tiffFrame[PdfNames.ColorSpace] = PdfNames.DeviceGray;
					break;

				case OutlineTree.namesEnabled: // RGB
					tiffFrame[PdfNames.ColorSpace] = PdfNames.DeviceRGB;
					break;

				// With a color map the space is [/Indexed /DeviceRGB hival table], where hival is
				// the last palette index. For 256 triples hival is 255. Without a map the indexes
				// are shown as gray.
				case OutlineTree.parentFilter: // pallete
					if (this.colorMap != null)
					{
						PdfCosStream indexStream = new PdfCosStream();

						indexStream[PdfNames.Filter] = PdfNames.FlateDecode;
						indexStream.InternalStream = StreamFilters.ListDirectory(new MemoryStream(this.colorMap));

						PdfCosArray indexedColorSpace = new PdfCosArray();
						indexedColorSpace.Add(PdfNames.Indexed);
						indexedColorSpace.Add(PdfNames.DeviceRGB);
						indexedColorSpace.Add(new PdfCosNumber(this.colorMap.Length / 3 - 1));
						indexedColorSpace.Add(indexStream);

						tiffFrame[PdfNames.ColorSpace] = indexedColorSpace;
					}
					else
					{
						tiffFrame[PdfNames.ColorSpace] = PdfNames.DeviceGray;
					}

					break;

				case OutlineTree.previousVariable: // CMYK
					tiffFrame[PdfNames.ColorSpace] = PdfNames.DeviceCMYK;
					break;
			}

			return tiffFrame;
		}

		/// <summary>
		/// Writes /Subtype, /Width, /Height, /BitsPerComponent, /Filter and, for CCITT,
		/// /DecodeParms. In eager mode it also decodes the loaded strips and sets the encoded data.
		/// In lazy mode it sets no data and lets the callback stream produce the data when the
		/// document is written.
		/// </summary>
		PdfCosStream CreateImageStream(ComponentOptions compression, int predictor, OutlineTree photometric, bool streamOption)
		{
			PdfCosStream tiffFrame = null;

			if (!this.lazyLoad)
			{
				tiffFrame = new PdfCosStream();
			}
			else
			{
				// With extra samples the image callback gets false instead of streamOption, while
				// the mask callback below gets streamOption unchanged.
				PdfCallbackStream st = new PdfCallbackStream(this.reader.ListDirectory, this.extraSamples == null ? streamOption : false);
				st.parentMessage += this.WriteImageData;
				tiffFrame = st;
			}
			tiffFrame[PdfNames.Subtype] = PdfNames.Image;
			tiffFrame[PdfNames.Width] = new PdfCosNumber(this.ConnectResource);
			tiffFrame[PdfNames.Height] = new PdfCosNumber(this.LoadDrive);

			// Only the first element is used, so every sample is assumed to have the same depth.
			if (this.bitsPerSample != null)
			{
				tiffFrame[PdfNames.BitsPerComponent] = new PdfCosNumber(this.bitsPerSample[0]);
			}
			else
			{
				// Without bit depths, only the namesEnabled and parentFilter compressions may
				// continue, at 1 bit; every other compression throws.
				switch (compression)
				{
					case ComponentOptions.namesEnabled:
					case ComponentOptions.parentFilter:
						tiffFrame[PdfNames.BitsPerComponent] = new PdfCosNumber(1);
						break;
					default:
						throw new TiffDecodeException("BitsPerComponent cannot be determined for TIFF image.");
				}
			}

			PdfBlockStream maskStream = null;
			this.maskHasAlpha = false;
			if (this.extraSamples != null)
			{
				maskStream = new PdfBlockStream();
			}

			PdfBlockStream encodedFrame = new PdfBlockStream();

			switch (compression)
			{
				// Strips are concatenated as they are, or with their alpha split off first, and
				// then the whole image is Flate-encoded into one stream.
				case ComponentOptions.syncObjectAvailable: // raw
					if (!this.lazyLoad)
					{
						if (this.extraSamples != null)
						{
							for (int i = 0; i < this.strips.Count; i++)
							{
								PdfBlockStream processedFrame = this.ExtractAlpha(new MemoryStream(this.strips[i]), photometric, maskStream);
								processedFrame.WriteTo(encodedFrame);
							}
						}
						else
						{
							for (int i = 0; i < this.strips.Count; i++)
							{
								encodedFrame.Write(this.strips[i], 0, this.strips[i].Length);
							}
						}

						encodedFrame.Position = 0;
						tiffFrame.InternalStream = StreamFilters.ListDirectory(encodedFrame);
					}

					tiffFrame[PdfNames.Filter] = PdfNames.FlateDecode;
					break;
				case ComponentOptions.idHandle:
				case ComponentOptions.versionInstance:
					if (!this.lazyLoad)
					{
						for (int i = 0; i < this.strips.Count; i++)
						{
							// Each strip goes through StreamFilters.ProcessAspect on its own, and
							// the results are joined in strip order before being re-encoded.
							PdfBlockStream decodedFrame = StreamFilters.ProcessAspect(new MemoryStream(this.strips[i]));

							if (this.extraSamples != null)
							{
								decodedFrame = this.ExtractAlpha(decodedFrame, photometric, maskStream);
							}

							decodedFrame.WriteTo(encodedFrame);
						}

						encodedFrame.Position = 0;
						tiffFrame.InternalStream = StreamFilters.ListDirectory(encodedFrame);
					}

					tiffFrame[PdfNames.Filter] = PdfNames.FlateDecode;
					break;

				case ComponentOptions.values: // LZW
					if (!this.lazyLoad)
					{
						PdfCosDictionary decodeParms = new PdfCosDictionary();
						// Colors comes from the number of bit-depth elements, so RGB with alpha
						// gives 4. Predictor 2 selects horizontal differencing over Columns pixels
						// per row.
						decodeParms[PdfNames.Colors] = new PdfCosNumber(this.bitsPerSample.Length);
						decodeParms[PdfNames.BitsPerComponent] = new PdfCosNumber(this.bitsPerSample[0]);
						decodeParms[PdfNames.Columns] = tiffFrame[PdfNames.Width];
						decodeParms[PdfNames.Predictor] = new PdfCosNumber(2);

						LzwDecoder decoder = new LzwDecoder(null);
						for (int i = 0; i < this.strips.Count; i++)
						{
							// The decoder is reset before each strip, because each strip is
							// decoded on its own from its first code.
							decoder.ListDirectory(null, false);
							PdfBlockStream decodedFrame = decoder.ShowWindow(new MemoryStream(this.strips[i]));

							if (predictor == 2)
							{
								PdfBlockStream predecodedFrame = new PdfBlockStream();
								StreamFilters.TestToolbox(decodedFrame, decodeParms, predecodedFrame);

								decodedFrame = predecodedFrame;
							}

							if (this.extraSamples != null)
							{
								decodedFrame = this.ExtractAlpha(decodedFrame, photometric, maskStream);
							}

							decodedFrame.WriteTo(encodedFrame);
						}

						encodedFrame.Position = 0;
						tiffFrame.InternalStream = StreamFilters.ListDirectory(encodedFrame);
					}

					tiffFrame[PdfNames.Filter] = PdfNames.FlateDecode;
					break;

				// CCITT input is decoded to a plain bitmap and then encoded again with
				// CcittEncoder, so the stored stream never keeps the file's own coding.
				case ComponentOptions.outputLength:
				case ComponentOptions.namesEnabled:
				case ComponentOptions.parentFilter:
					PdfCosDictionary ccttDecodeParms = new PdfCosDictionary();
					ccttDecodeParms[PdfNames.Columns] = new PdfCosNumber(this.ConnectResource);
					// K is 0 for namesEnabled, 1 for outputLength and -1 for parentFilter.
					ccttDecodeParms[PdfNames.K] = new PdfCosNumber(compression == ComponentOptions.namesEnabled ? 0 : compression == ComponentOptions.outputLength ? 1 : -1);

					// This is set only for the photometric case the switch in UncheckConfig marks
					// "white is zero".
					if (photometric == OutlineTree.syncObjectAvailable)
					{
						ccttDecodeParms[PdfNames.BlackIs1] = new PdfCosBoolean(true);
					}

					if (!this.lazyLoad)
					{
						// parentFilter strips go to MenuItemTable together with the rows-per-strip
						// value (0 when firstWrapper is absent) and the childName value (1 when
						// absent), instead of to CcittFaxDecoder.
						if (compression == ComponentOptions.parentFilter)
						{
							int rowsPerStrip = 0;
							int extraSamplesProceed = 1;
							if (this.directories.ContainsKey(WindowManager.firstWrapper))
							{
								rowsPerStrip = (int)(this.directories[WindowManager.firstWrapper].ProcessAspect);
							}
							if (this.directories.ContainsKey(WindowManager.childName))
							{
								extraSamplesProceed = (int)(this.directories[WindowManager.childName].ProcessAspect);
							}

							MenuItemTable t4_1d_decoder = new MenuItemTable(compression, this.ConnectResource, this.LoadDrive, rowsPerStrip, this.strips, extraSamplesProceed);
							encodedFrame = t4_1d_decoder.IncreaseProject();
						}
						else
						{
							if (this.directories.ContainsKey(WindowManager.firstWrapper))
							{
								ccttDecodeParms[PdfNames.Rows] = new PdfCosNumber(this.directories[WindowManager.firstWrapper].ProcessAspect);
							}

							CcittFaxDecoder decoder = new CcittFaxDecoder(ccttDecodeParms);

							for (int i = 0; i < this.strips.Count; i++)
							{
								PdfBlockStream tempStream = new PdfBlockStream();

								decoder.FindMenu(new MemoryStream(this.strips[i]), tempStream);
								tempStream.WriteTo(encodedFrame);

								// SortPlugin is called after each strip, so the next strip starts
								// with fresh decoder state.
								decoder.SortPlugin();
							}

							// Rows was only needed by the decoder and is removed so it is not
							// written into the final /DecodeParms.
							ccttDecodeParms[PdfNames.Rows] = null;
						}

						encodedFrame.Position = 0;

						CcittEncoder encoder = new CcittEncoder(this.ConnectResource, this.LoadDrive, encodedFrame);
						tiffFrame.InternalStream = encoder.Encode();
					}

					tiffFrame[PdfNames.Filter] = PdfNames.CCITTFaxDecode;

					// restore CCITT params
					ccttDecodeParms[PdfNames.K] = new PdfCosNumber(-1);
					// The dictionary now describes CcittEncoder's output, K -1 with BlackIs1
					// false, whatever K and BlackIs1 the file used.
					ccttDecodeParms[PdfNames.BlackIs1] = new PdfCosBoolean(false);

					tiffFrame[PdfNames.DecodeParms] = ccttDecodeParms;
					break;
			}

			// && binds tighter than ||. An eager image gets an SMask only when some alpha byte was
			// not 255, so a fully opaque image gets none. A lazy image with extra samples always
			// gets one, because its alpha is not known until the data is written.
			if (maskStream != null && maskStream.Length > 0 && this.maskHasAlpha || (this.lazyLoad && this.extraSamples != null)) // do not create image mask stream, if empty and image is raw
			{
				PdfCosStream maskFrame = null;
				if (this.lazyLoad)
				{
					PdfCallbackStream sm = new PdfCallbackStream(this.reader.ListDirectory, streamOption);
					sm.parentMessage += this.WriteMaskData;
					maskFrame = sm;
				}
				else
				{
					maskFrame = new PdfCosStream();
				}

				// The mask has the same size as the image, with one 8-bit gray sample per pixel
				// taken from the alpha bytes.
				maskFrame[PdfNames.Width] = new PdfCosNumber(this.ConnectResource);
				maskFrame[PdfNames.Height] = new PdfCosNumber(this.LoadDrive);
				maskFrame[PdfNames.BitsPerComponent] = new PdfCosNumber(8);
				maskFrame[PdfNames.Subtype] = PdfNames.Image;
				maskFrame[PdfNames.ColorSpace] = PdfNames.DeviceGray;
				maskFrame[PdfNames.Filter] = PdfNames.FlateDecode;

				if (!this.lazyLoad)
				{
					maskFrame.InternalStream = StreamFilters.ListDirectory(maskStream);
				}

				tiffFrame[PdfNames.SMask] = maskFrame;
			}

			return tiffFrame;
		}

		/// <summary>
		/// Reads one row at a time as width × sample-count bytes, writes the first three bytes of
		/// each pixel to the result, and writes byte 3 of each pixel to maskStream. For a width of
		/// 100 with 4 samples, each 400-byte read gives 300 color bytes and 100 mask bytes. Row
		/// sizes are set only for the namesEnabled photometric; otherwise both buffer lengths stay
		/// zero.
		/// </summary>
		private PdfBlockStream ExtractAlpha(Stream tiffStrip, OutlineTree photometricInterpretation, Stream maskStream)
		{
			PdfBlockStream result = new PdfBlockStream();

			int rgbaBufferLength = 0;
			int rgbBufferLength = 0;

			int pixelCount = this.ConnectResource;
			bool isAlpha = false;

			if (photometricInterpretation == OutlineTree.namesEnabled)
			{
				rgbaBufferLength = this.bitsPerSample.Length * pixelCount; // bytes per pixel * pixel count
				rgbBufferLength = 3 * pixelCount;
			}

			byte[] bufferRGBA = new byte[rgbaBufferLength];
			byte[] bufferRGB = new byte[rgbBufferLength];

			while (tiffStrip.Read(bufferRGBA, 0, bufferRGBA.Length) > 0)
			{
				for (int i = 0; i < pixelCount; i++)
				{
					Array.Copy(bufferRGBA, i * this.bitsPerSample.Length, bufferRGB, 3 * i, 3);
				}

				if (maskStream != null)
				{
					for (int i = 0; i < pixelCount; i++)
					{
						maskStream.WriteByte(bufferRGBA[4 * i + 3]);

						if (bufferRGBA[4 * i + 3] != 255)
						{
							isAlpha = true;
						}
					}
				}

				result.Write(bufferRGB, 0, bufferRGB.Length);
			}

			// The shared flag is only ever set here, never cleared, and CreateImageStream clears
			// it once before the strips are processed.
			if (isAlpha)
			{
				this.maskHasAlpha = true;
			}

			return result;
		}

		/// <summary>
		/// Lazy callback that streams the image data. Each strip is read through a WindowedStream
		/// bounded by its byte count, turned back into raw samples, stripped of alpha when
		/// extraSamples is set, and deflated chunk by chunk into layer.TestToolbox. Strip locations
		/// are read again on each call.
		/// </summary>
		void WriteImageData(Stream tiffStream, PdfWriteContext layer, long offset)
		{
			this.ReadStripLocations();

			if (this.stripOffsets == null)
			{
				return;
			}

			byte[] inputBytes = new byte[1024 * 1024];
			byte[] outputBytes = new byte[1024 * 1024];
			// ZlibCodec writes into this fixed 5 MiB buffer, whose position is reset to 0 before
			// each chunk. After each chunk only buffer[0..Position] is passed to LoadRegistry, so
			// the buffer is reused and never grows.
			byte[] buffer = new byte[5 * (1024 * 1024)]; // 5Mb cause size of one page is not limited
			MemoryStream bufferStream = new MemoryStream(buffer);

			ZlibCodec clientEmulatorDecoder = new ZlibCodec(bufferStream, ZlibCodecMode.syncObjectAvailable, ZlibCompressionLevel.versionInstance);

			int outputBytesLength = 0;
			int inputBytesLength = 0;

			switch (this.compression)
			{
				case ComponentOptions.syncObjectAvailable:
					// This is called with the stream's offset before any data is written. Every
					// case that writes data ends with UncheckConfig, after the codec has been
					// flushed.
					layer.TestToolbox.AddForm((int)offset, 0);

					for (int i = 0; i < this.stripOffsets.Length; i++)
					{
						tiffStream.Seek(this.stripOffsets[i], SeekOrigin.Begin);
						WindowedStream rleDecodeStream = new WindowedStream(tiffStream, this.stripByteCounts[i]);
						inputBytesLength = rleDecodeStream.Read(inputBytes, 0, inputBytes.Length);

						while (inputBytesLength > 0)
						{
							if (this.extraSamples != null) // PCL RGBA
							{
								outputBytesLength = 0;

								// Keeps 3 of every 4 bytes, so 8 input bytes become 6. The 1 MiB
								// read size is a multiple of 4, so a full read ends on a pixel
								// boundary.
								for (int j = 0; j < inputBytesLength; j += 4)
								{
									outputBytes[outputBytesLength++] = inputBytes[j];
									outputBytes[outputBytesLength++] = inputBytes[j + 1];
									outputBytes[outputBytesLength++] = inputBytes[j + 2];
								}

								bufferStream.Position = 0;
								clientEmulatorDecoder.FindTreeNode(outputBytes, 0, outputBytesLength);
								layer.TestToolbox.LoadRegistry(buffer, 0, (int)bufferStream.Position, layer.ListDirectory);
							}
							else
							{
								bufferStream.Position = 0;
								clientEmulatorDecoder.FindTreeNode(inputBytes, 0, inputBytesLength);
								layer.TestToolbox.LoadRegistry(buffer, 0, (int)bufferStream.Position, layer.ListDirectory);
							}

							inputBytesLength = rleDecodeStream.Read(inputBytes, 0, inputBytes.Length);
						}
					}

					// ClearVector and SelectWindow push out whatever the codec still holds, and
					// that final block must be written before UncheckConfig ends the stream.
					bufferStream.Position = 0;
					clientEmulatorDecoder.ClearVector();
					clientEmulatorDecoder.SelectWindow();
					layer.TestToolbox.LoadRegistry(buffer, 0, (int)bufferStream.Position, layer.ListDirectory);
					layer.TestToolbox.UncheckConfig(layer.ListDirectory);
					break;

				// Each input chunk goes through a second ZlibCodec that writes into an 8 MiB
				// memory stream. Its Buffer up to Position is the output for that chunk, because
				// the position is reset before every chunk.
				case ComponentOptions.idHandle:
				case ComponentOptions.versionInstance:
					byte[] bytes = null;
					long length = 0;

					PdfMemoryStream uncompressedStream = new PdfMemoryStream(8 * 1024 * 1024);
					ZlibCodec uncompressedDecoder = new ZlibCodec(uncompressedStream, ZlibCodecMode.outputLength, ZlibCompressionLevel.versionInstance);
					layer.TestToolbox.AddForm((int)offset, 0);

					for (int i = 0; i < this.stripOffsets.Length; i++)
					{
						tiffStream.Seek(this.stripOffsets[i], SeekOrigin.Begin);
						WindowedStream rleDecodeStream = new WindowedStream(tiffStream, this.stripByteCounts[i]);
						inputBytesLength = rleDecodeStream.Read(inputBytes, 0, inputBytes.Length);

						while (inputBytesLength > 0)
						{
							uncompressedStream.Position = 0;
							uncompressedDecoder.FindTreeNode(inputBytes, 0, inputBytesLength);

							bytes = uncompressedStream.Buffer;
							length = uncompressedStream.Position;

							if (this.extraSamples != null) // PCL RGBA
							{
								outputBytesLength = 0;

								// The guards cope with output lengths that are not a multiple of
								// 4. For example, 6 bytes give 3 bytes from j = 0 and then bytes 4
								// and 5, 5 bytes in all.
								for (int j = 0; j < length; j += 4)
								{
									outputBytes[outputBytesLength++] = bytes[j];

									if (j + 1 < length)
									{
										outputBytes[outputBytesLength++] = bytes[j + 1];
									}

									if (j + 2 < length)
									{
										outputBytes[outputBytesLength++] = bytes[j + 2];
									}
								}

								bufferStream.Position = 0;
								clientEmulatorDecoder.FindTreeNode(outputBytes, 0, outputBytesLength);
								layer.TestToolbox.LoadRegistry(buffer, 0, (int)bufferStream.Position, layer.ListDirectory);
							}
							else
							{
								bufferStream.Position = 0;
								clientEmulatorDecoder.FindTreeNode(bytes, 0, (int)length);
								layer.TestToolbox.LoadRegistry(buffer, 0, (int)bufferStream.Position, layer.ListDirectory);
							}
							inputBytesLength = rleDecodeStream.Read(inputBytes, 0, inputBytes.Length);
						}

						// The per-strip flush brings out the rest of the strip's decoded data,
						// which is handled like any other chunk when it is not empty.
						uncompressedStream.Position = 0;
						uncompressedDecoder.ClearVector();
						uncompressedDecoder.SelectWindow();
						bytes = uncompressedStream.Buffer;
						length = uncompressedStream.Position;

						if (length > 0)
						{
							if (this.extraSamples != null) // PCL RGBA
							{
								outputBytesLength = 0;

								for (int j = 0; j < length; j += 4)
								{
									outputBytes[outputBytesLength++] = bytes[j];

									if (j + 1 < length)
									{
										outputBytes[outputBytesLength++] = bytes[j + 1];
									}

									if (j + 2 < length)
									{
										outputBytes[outputBytesLength++] = bytes[j + 2];
									}
								}

								bufferStream.Position = 0;
								clientEmulatorDecoder.FindTreeNode(outputBytes, 0, outputBytesLength);
								layer.TestToolbox.LoadRegistry(buffer, 0, (int)bufferStream.Position, layer.ListDirectory);

							}
							else
							{
								bufferStream.Position = 0;
								clientEmulatorDecoder.FindTreeNode(bytes, 0, (int)length);
								layer.TestToolbox.LoadRegistry(buffer, 0, (int)bufferStream.Position, layer.ListDirectory);
							}
						}
					}

					bufferStream.Position = 0;
					clientEmulatorDecoder.ClearVector();
					clientEmulatorDecoder.SelectWindow();
					layer.TestToolbox.LoadRegistry(buffer, 0, (int)bufferStream.Position, layer.ListDirectory);
					layer.TestToolbox.UncheckConfig(layer.ListDirectory);
					break;

				// bytes and length are declared in the case section above; all sections of a
				// switch share one scope, so this section assigns and uses the same variables.
				case ComponentOptions.values:
					// The decoder always reads from this stream over the whole input array, and
					// the position is reset to 0 for each chunk.
					MemoryStream lzwInputStream = new MemoryStream(inputBytes);
					PdfMemoryStream lzwOutputStream = new PdfMemoryStream(8 * 1024 * 1024);

					// lzw post prediction (only keep original tiff predictor value)
					LzwDecoder lzwDecoder = new LzwDecoder(null, true);
					int[] sample = new int[4];

					int colPosition = 0;
					int colCurrents = 0;

					// Bytes per pixel for undoing the predictor: 1 by default, 3 for namesEnabled,
					// 4 for previousVariable, and one more when an extra sample is present.
					int samplesCountSup = 1;

					switch (this.photometricInterpretation)
					{
						case OutlineTree.namesEnabled:
							samplesCountSup = 3;
							break;
						case OutlineTree.previousVariable:
							samplesCountSup = 4;
							break;
					}

					if (this.extraSamples != null) // PCL RGBA
					{
						samplesCountSup += 1;
					}

					int pixelCountMajor = this.ConnectResource;

					layer.TestToolbox.AddForm((int)offset, 0);
					for (int i = 0; i < this.stripOffsets.Length; i++)
					{
						// Predictor sums, row position and decoder state start fresh for each
						// strip.
						sample[0] = sample[1] = sample[2] = sample[3] = 0;
						colPosition = 0;
						colCurrents = 0;

						lzwDecoder.ListDirectory(null, true);
						lzwDecoder.ShowFunction();
						tiffStream.Seek(this.stripOffsets[i], SeekOrigin.Begin);
						WindowedStream lzwDecodeStream = new WindowedStream(tiffStream, this.stripByteCounts[i]);
						inputBytesLength = lzwDecodeStream.Read(inputBytes, 0, inputBytes.Length);

						while (inputBytesLength > 0)
						{
							lzwInputStream.Position = 0;
							lzwOutputStream.Position = 0;

							// lzw post prediction
							lzwDecoder.TestToolbox();
							lzwDecoder.ShowWindow(lzwInputStream, lzwOutputStream);
							bytes = lzwOutputStream.Buffer;
							length = lzwOutputStream.Position;

							if (this.predictor == 2) // Adobe post decompression prediction decoder
							{
								// Adds each byte to the last value of the same sample, modulo 256.
								// With 3 samples, the row bytes 10, 20, 30, 1, 2, 3 become 10, 20,
								// 30, 11, 22, 33.
								for (int j = 0; j < length; j++)
								{
									colCurrents = j % samplesCountSup;

									bytes[j] = (byte)((bytes[j] + sample[colCurrents]) % 256);
									sample[colCurrents] = bytes[j];
									colPosition++;
									// colPosition wraps after width × samples bytes, which is one
									// row, and the sums are then cleared because the first pixel
									// of a row is not differenced.
									colPosition = colPosition % (pixelCountMajor * samplesCountSup);

									if (colPosition == 0)
									{
										sample[0] = sample[1] = sample[2] = sample[3] = 0;
										colPosition = 0;
										colCurrents = 0;
									}
								}
							}

							if (this.extraSamples != null) // PCL RGBA
							{
								outputBytesLength = 0;

								for (int j = 0; j < length; j += 4)
								{
									outputBytes[outputBytesLength++] = bytes[j];

									if (j + 1 < length)
									{
										outputBytes[outputBytesLength++] = bytes[j + 1];
									}

									if (j + 2 < length)
									{
										outputBytes[outputBytesLength++] = bytes[j + 2];
									}
								}

								bufferStream.Position = 0;
								clientEmulatorDecoder.FindTreeNode(outputBytes, 0, outputBytesLength);
								layer.TestToolbox.LoadRegistry(buffer, 0, (int)bufferStream.Position, layer.ListDirectory);
							}
							else
							{
								bufferStream.Position = 0;
								clientEmulatorDecoder.FindTreeNode(bytes, 0, (int)length);
								layer.TestToolbox.LoadRegistry(buffer, 0, (int)bufferStream.Position, layer.ListDirectory);
							}
							inputBytesLength = lzwDecodeStream.Read(inputBytes, 0, inputBytes.Length);
						}
					}

					bufferStream.Position = 0;
					clientEmulatorDecoder.ClearVector();
					clientEmulatorDecoder.SelectWindow();
					layer.TestToolbox.LoadRegistry(buffer, 0, (int)bufferStream.Position, layer.ListDirectory);
					layer.TestToolbox.UncheckConfig(layer.ListDirectory);
					break;

				default:
					break;
			}
		}

		/// <summary>
		/// Lazy callback for the SMask stream. It decodes the strips the same way as WriteImageData
		/// but keeps only byte 3 of each 4-byte pixel, then deflates those bytes. It reuses the
		/// strip locations already read when they are present.
		/// </summary>
		void WriteMaskData(Stream tiffStream, PdfWriteContext layer, long offset)
		{
			// decoding will be performed only if mask is required
			if (this.stripOffsets == null)
			{
				this.ReadStripLocations();
			}

			if (this.stripOffsets == null)
			{
				return;
			}

			// The buffers are smaller here than in WriteImageData. The 90000-byte deflate buffer
			// holds the compressed form of one chunk of at most 16384 alpha bytes.
			byte[] inputBytes = new byte[65536];
			byte[] outputBytes = new byte[65536];
			int outputBytesLength = 0;
			byte[] buffer = new byte[90000];
			MemoryStream bufferStream = new MemoryStream(buffer);

			ZlibCodec clientEmulatorDecoder = new ZlibCodec(bufferStream, ZlibCodecMode.syncObjectAvailable, ZlibCompressionLevel.versionInstance);

			int inputBytesLength = 0;

			switch (this.compression)
			{
				case ComponentOptions.syncObjectAvailable:
					layer.TestToolbox.AddForm((int)offset, 0);

					for (int i = 0; i < this.stripOffsets.Length; i++)
					{
						tiffStream.Seek(this.stripOffsets[i], SeekOrigin.Begin);
						WindowedStream rleDecodeStream = new WindowedStream(tiffStream, this.stripByteCounts[i]);
						inputBytesLength = rleDecodeStream.Read(inputBytes, 0, inputBytes.Length);

						while (inputBytesLength > 0)
						{
							outputBytesLength = 0;

							// Takes byte 3 of each 4-byte group, so 8 input bytes give 2 alpha
							// bytes.
							for (int j = 0; j < inputBytesLength; j += 4)
							{
								outputBytes[outputBytesLength++] = inputBytes[j + 3];
							}

							bufferStream.Position = 0;
							clientEmulatorDecoder.FindTreeNode(outputBytes, 0, outputBytesLength);
							layer.TestToolbox.LoadRegistry(buffer, 0, (int)bufferStream.Position, layer.ListDirectory);

							inputBytesLength = rleDecodeStream.Read(inputBytes, 0, inputBytes.Length);
						}
					}

					bufferStream.Position = 0;
					clientEmulatorDecoder.ClearVector();
					clientEmulatorDecoder.SelectWindow();
					layer.TestToolbox.LoadRegistry(buffer, 0, (int)bufferStream.Position, layer.ListDirectory);
					layer.TestToolbox.UncheckConfig(layer.ListDirectory);
					break;

				case ComponentOptions.idHandle:
				case ComponentOptions.versionInstance:
					byte[] bytes = null;
					long length = 0;

					PdfMemoryStream uncompressedStream = new PdfMemoryStream(8 * 1024 * 1024);
					ZlibCodec uncompressedDecoder = new ZlibCodec(uncompressedStream, ZlibCodecMode.outputLength, ZlibCompressionLevel.versionInstance);
					layer.TestToolbox.AddForm((int)offset, 0);

					for (int i = 0; i < this.stripOffsets.Length; i++)
					{
						tiffStream.Seek(this.stripOffsets[i], SeekOrigin.Begin);
						WindowedStream rleDecodeStream = new WindowedStream(tiffStream, this.stripByteCounts[i]);
						inputBytesLength = rleDecodeStream.Read(inputBytes, 0, inputBytes.Length);

						while (inputBytesLength > 0)
						{
							uncompressedStream.Position = 0;
							uncompressedDecoder.FindTreeNode(inputBytes, 0, inputBytesLength);

							bytes = uncompressedStream.Buffer;
							length = uncompressedStream.Position;

							outputBytesLength = 0;

							// Unlike the raw case, a trailing group shorter than 4 bytes is
							// skipped instead of indexed.
							for (int j = 0; j < length; j += 4)
							{
								if (j + 3 < length)
								{
									outputBytes[outputBytesLength++] = bytes[j + 3];
								}
							}

							bufferStream.Position = 0;
							clientEmulatorDecoder.FindTreeNode(outputBytes, 0, outputBytesLength);
							layer.TestToolbox.LoadRegistry(buffer, 0, (int)bufferStream.Position, layer.ListDirectory);

							inputBytesLength = rleDecodeStream.Read(inputBytes, 0, inputBytes.Length);
						}

						uncompressedStream.Position = 0;
						uncompressedDecoder.ClearVector();
						uncompressedDecoder.SelectWindow();
						bytes = uncompressedStream.Buffer;
						length = uncompressedStream.Position;

						if (length > 0)
						{
							outputBytesLength = 0;

							for (int j = 0; j < length; j += 4)
							{
								if (j + 3 < length)
								{
									outputBytes[outputBytesLength++] = bytes[j + 3];
								}
							}

							bufferStream.Position = 0;
							clientEmulatorDecoder.FindTreeNode(outputBytes, 0, outputBytesLength);
							layer.TestToolbox.LoadRegistry(buffer, 0, (int)bufferStream.Position, layer.ListDirectory);
						}
					}

					bufferStream.Position = 0;
					clientEmulatorDecoder.ClearVector();
					clientEmulatorDecoder.SelectWindow();
					layer.TestToolbox.LoadRegistry(buffer, 0, (int)bufferStream.Position, layer.ListDirectory);
					layer.TestToolbox.UncheckConfig(layer.ListDirectory);
					break;

				case ComponentOptions.values:
					MemoryStream lzwInputStream = new MemoryStream(inputBytes);
					PdfMemoryStream lzwOutputStream = new PdfMemoryStream(8 * 1024 * 1024);

					// lzw post prediction (only keep original tiff predictor value)
					LzwDecoder lzwDecoder = new LzwDecoder(null, true);
					int[] sample = new int[4];

					int colPosition = 0;
					int colCurrents = 0;
					// Here the predictor stride depends only on whether extraSamples is set, 3 or
					// 4, and not on the photometric value used by WriteImageData.
					int samplesCountSup = 3;

					if (this.extraSamples != null) // PCL RGBA
					{
						samplesCountSup = 4;
					}

					int pixelCount = this.ConnectResource;

					layer.TestToolbox.AddForm((int)offset, 0);
					for (int i = 0; i < this.stripOffsets.Length; i++)
					{
						sample[0] = sample[1] = sample[2] = sample[3] = 0;
						colPosition = 0;
						colCurrents = 0;

						lzwDecoder.ListDirectory(null, true);
						lzwDecoder.ShowFunction();
						tiffStream.Seek(this.stripOffsets[i], SeekOrigin.Begin);
						WindowedStream lzwDecodeStream = new WindowedStream(tiffStream, this.stripByteCounts[i]);
						inputBytesLength = lzwDecodeStream.Read(inputBytes, 0, inputBytes.Length);

						while (inputBytesLength > 0)
						{
							lzwInputStream.Position = 0;
							lzwOutputStream.Position = 0;

							// lzw post prediction
							lzwDecoder.ShowWindow(lzwInputStream, lzwOutputStream);
							bytes = lzwOutputStream.Buffer;
							length = lzwOutputStream.Position;

							if (this.predictor == 2) // Adobe post decompression prediction decoder
							{
								for (int j = 0; j < length; j++)
								{
									colCurrents = j % samplesCountSup;

									bytes[j] = (byte)((bytes[j] + sample[colCurrents]) % 256);
									sample[colCurrents] = bytes[j];
									colPosition++;
									colPosition = colPosition % (pixelCount * samplesCountSup);

									if (colPosition == 0)
									{
										sample[0] = sample[1] = sample[2] = sample[3] = 0;
										colPosition = 0;
										colCurrents = 0;
									}
								}
							}

							// After the predictor is undone, the alpha byte of each complete
							// 4-byte group is collected and deflated chunk by chunk, as in the
							// other cases.
							outputBytesLength = 0;

							for (int j = 0; j < length; j += 4)
							{
								if (j + 3 < length)
								{
									outputBytes[outputBytesLength++] = bytes[j + 3];
								}
							}

							bufferStream.Position = 0;
							clientEmulatorDecoder.FindTreeNode(outputBytes, 0, outputBytesLength);
							layer.TestToolbox.LoadRegistry(buffer, 0, (int)bufferStream.Position, layer.ListDirectory);

							inputBytesLength = lzwDecodeStream.Read(inputBytes, 0, inputBytes.Length);
						}
					}

					bufferStream.Position = 0;
					clientEmulatorDecoder.ClearVector();
					clientEmulatorDecoder.SelectWindow();
					layer.TestToolbox.LoadRegistry(buffer, 0, (int)bufferStream.Position, layer.ListDirectory);
					layer.TestToolbox.UncheckConfig(layer.ListDirectory);
					break;

				default:
					break;
			}

		}
	}
}
