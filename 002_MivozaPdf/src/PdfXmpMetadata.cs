/*
 * Keeps an XMP metadata packet in a PDF stream object and rebuilds it from document information.
 * The Metadata property reads or replaces the stream's bytes directly as UTF-8 text. ShowFunction
 * parses whatever the stream holds and merges Dublin Core, PDF, XMP basic and, when the flag is
 * on, PDF/A identification properties into it. It then writes the result back between xpacket
 * markers. The helpers find an existing node or create it, so repeated runs update nodes in place
 * rather than adding duplicates. The PDF/A flag, part and conformance are read during
 * ShowFunction, so they must be set before it is called.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Xml;
using Mivoza.Pdf.Pcl;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Defines metadata for document or document page.
	/// </summary>
	public class PdfXmpMetadata
	{
		/// <summary>
		/// Raw XML inserted by ShowFunction when PDF/A output is on and no pdfaExtension
		/// description exists yet. {0} takes the part string and {1} the conformance string through
		/// string.Format. The template holds no other braces, so formatting leaves everything else
		/// unchanged. For example, part "1" and conformance "B" yield
		/// &lt;pdfaid:part&gt;1&lt;/pdfaid:part&gt; and
		/// &lt;pdfaid:conformance&gt;B&lt;/pdfaid:conformance&gt;.
		/// </summary>
		private const string xmpAS = "<rdf:Description rdf:about=\"\"\r\n    xmlns:pdfaExtension=\"http://www.aiim.org/pdfa/ns/extension/\"    xmlns:pdfaSchema=\"http://www.aiim.org/pdfa/ns/schema#\"    xmlns:pdfaProperty=\"http://www.aiim.org/pdfa/ns/property#\">\r\n<pdfaExtension:schemas>\r\n   <rdf:Bag>\r\n      <rdf:li rdf:parseType=\"Resource\">\r\n         <pdfaSchema:namespaceURI>http://ns.adobe.com/pdf/1.3/</pdfaSchema:namespaceURI>\r\n         <pdfaSchema:prefix>pdf</pdfaSchema:prefix>\r\n         <pdfaSchema:schema>Adobe PDF Schema</pdfaSchema:schema>\r\n         <pdfaSchema:property>\r\n            <rdf:Seq>\r\n               <rdf:li rdf:parseType=\"Resource\">\r\n                  <pdfaProperty:category>internal</pdfaProperty:category>\r\n                  <pdfaProperty:description>A name object indicating whether the document has been modified to include trapping information</pdfaProperty:description>\r\n                  <pdfaProperty:name>Trapped</pdfaProperty:name>\r\n                  <pdfaProperty:valueType>Text</pdfaProperty:valueType>\r\n               </rdf:li>\r\n            </rdf:Seq>\r\n         </pdfaSchema:property>\r\n      </rdf:li>\r\n      <rdf:li rdf:parseType=\"Resource\">\r\n         <pdfaSchema:namespaceURI>http://ns.adobe.com/xap/1.0/mm/</pdfaSchema:namespaceURI>\r\n         <pdfaSchema:prefix>xmpMM</pdfaSchema:prefix>\r\n         <pdfaSchema:schema>XMP Media Management Schema</pdfaSchema:schema>\r\n         <pdfaSchema:property>\r\n            <rdf:Seq>\r\n               <rdf:li rdf:parseType=\"Resource\">\r\n                  <pdfaProperty:category>internal</pdfaProperty:category>\r\n                  <pdfaProperty:description>UUID based identifier for specific incarnation of a document</pdfaProperty:description>\r\n                  <pdfaProperty:name>InstanceID</pdfaProperty:name>\r\n                  <pdfaProperty:valueType>URI</pdfaProperty:valueType>\r\n               </rdf:li>\r\n            </rdf:Seq>\r\n         </pdfaSchema:property>\r\n      </rdf:li>\r\n      <rdf:li rdf:parseType=\"Resource\">\r\n         <pdfaSchema:namespaceURI>http://www.aiim.org/pdfa/ns/id/</pdfaSchema:namespaceURI>\r\n         <pdfaSchema:prefix>pdfaid</pdfaSchema:prefix>\r\n         <pdfaSchema:schema>PDF/A ID Schema</pdfaSchema:schema>\r\n         <pdfaSchema:property>\r\n            <rdf:Seq>\r\n               <rdf:li rdf:parseType=\"Resource\">\r\n                  <pdfaProperty:category>internal</pdfaProperty:category>\r\n                  <pdfaProperty:description>Part of PDF/A standard</pdfaProperty:description>\r\n                  <pdfaProperty:name>part</pdfaProperty:name>\r\n                  <pdfaProperty:valueType>Integer</pdfaProperty:valueType>\r\n               </rdf:li>\r\n               <rdf:li rdf:parseType=\"Resource\">\r\n                  <pdfaProperty:category>internal</pdfaProperty:category>\r\n                  <pdfaProperty:description>Amendment of PDF/A standard</pdfaProperty:description>\r\n                  <pdfaProperty:name>amd</pdfaProperty:name>\r\n                  <pdfaProperty:valueType>Text</pdfaProperty:valueType>\r\n               </rdf:li>\r\n               <rdf:li rdf:parseType=\"Resource\">\r\n                  <pdfaProperty:category>internal</pdfaProperty:category>\r\n                  <pdfaProperty:description>Conformance level of PDF/A standard</pdfaProperty:description>\r\n                  <pdfaProperty:name>conformance</pdfaProperty:name>\r\n                  <pdfaProperty:valueType>Text</pdfaProperty:valueType>\r\n               </rdf:li>\r\n            </rdf:Seq>\r\n         </pdfaSchema:property>\r\n      </rdf:li>\r\n   </rdf:Bag>\r\n</pdfaExtension:schemas>\r\n</rdf:Description>\r\n<rdf:Description rdf:about=\"\" xmlns:pdfaid=\"http://www.aiim.org/pdfa/ns/id/\">\r\n    <pdfaid:part>{0}</pdfaid:part>\r\n    <pdfaid:conformance>{1}</pdfaid:conformance>\r\n</rdf:Description>\r\n";

		/// <summary>
		/// Every read and write of the packet goes through this stream object, which CopyMemory
		/// hands out to callers as the same instance.
		/// </summary>
		private PdfCosStream xmpMetadataCosStream;

		/// <summary>
		/// Only when this is true does ShowFunction add or update the PDF/A identification and
		/// extension schema descriptions.
		/// </summary>
		private bool enableXmpMetadataForPdfA;

		/// <summary>
		/// Part and conformance strings copied into pdfaid:part and pdfaid:conformance. They are
		/// read only on the PDF/A path of ShowFunction.
		/// </summary>
		private string xmpMetadataPdfFormatPart;

		private string xmpMetadataPdfFormatConformance;

		/// <summary>
		/// Initializes new empty instance of PdfXmpMetadata class.
		/// </summary>
		public PdfXmpMetadata()
		{
			// default initialization
			xmpMetadataCosStream = new PdfCosStream();
			// Type and Subtype mark the stream as an XML metadata stream; the empty block stream
			// below gives it Length 0.
			xmpMetadataCosStream[PdfNames.Type] = PdfNames.Metadata;
			xmpMetadataCosStream[PdfNames.Subtype] = PdfNames.XML;
			// An empty internal stream makes the Length check in ShowFunction fail, so the first
			// run builds a fresh x:xmpmeta tree.
			xmpMetadataCosStream.InternalStream = new PdfBlockStream();
			// Defaults used when PDF/A output is turned on without setting ListDirectory or
			// TestToolbox.
			xmpMetadataPdfFormatPart = "1";
			xmpMetadataPdfFormatConformance = "B";
		}

		/// <summary>
		/// Wraps a stream read from an existing document without touching its dictionary. The PDF/A
		/// flag stays false and part and conformance stay null unless set through the properties.
		/// </summary>
		internal PdfXmpMetadata(PdfCosStream cosStream)
		{
			xmpMetadataCosStream = cosStream;
		}

		/// <summary>
		/// Returns the live stream rather than a copy, so changes made through it are visible to
		/// this object and the reverse.
		/// </summary>
		internal PdfCosStream CopyMemory { get { return xmpMetadataCosStream; } }

		/// <summary>
		/// Read by ShowFunction to decide whether the PDF/A descriptions are written.
		/// </summary>
		internal bool ProcessAspect
		{
			get { return enableXmpMetadataForPdfA; }
			set { enableXmpMetadataForPdfA = value; }
		}

		/// <summary>
		/// Holds the text written into pdfaid:part, e.g. "1".
		/// </summary>
		internal string ListDirectory
		{
			get { return xmpMetadataPdfFormatPart; }
			set { xmpMetadataPdfFormatPart = value; }
		}

		/// <summary>
		/// Holds the text written into pdfaid:conformance, e.g. "B".
		/// </summary>
		internal string TestToolbox
		{
			get { return xmpMetadataPdfFormatConformance; }
			set { xmpMetadataPdfFormatConformance = value; }
		}

		/// <summary>
		/// Gets or sets the metadata.
		/// </summary>
		public string Metadata
		{
			get
			{
				// Reads through DecodedStream so that a stream still carrying a Filter is returned
				// decoded; the bytes are then taken as UTF-8 with no BOM handling.
				byte[] buffer = (xmpMetadataCosStream.DecodedStream as PdfBlockStream).ToArray();
				string result = Encoding.UTF8.GetString(buffer, 0, buffer.Length);
				return result;
			}
			set
			{
				// A null value is stored as zero bytes, so the getter afterwards returns an empty
				// string.
				if (value == null)
				{
					value = string.Empty;
				}

				byte[] buffer = Encoding.UTF8.GetBytes(value);

				// The Filter entry is dropped because the bytes written below are plain UTF-8, not
				// encoded data.
				xmpMetadataCosStream[PdfNames.Filter] = null;

				// Truncating first means a shorter value, e.g. 3 bytes after 50, leaves no
				// trailing old bytes.
				xmpMetadataCosStream.InternalStream.SetLength(0);
				xmpMetadataCosStream.InternalStream.Write(buffer, 0, buffer.Length);
			}
		}

		/// <summary>
		/// Merges the document information into the XMP tree and stores the result. It first looks
		/// at any existing packet, then ensures x:xmpmeta and rdf:RDF exist. After that it fills
		/// one rdf:Description per namespace, applies the optional PDF/A descriptions and
		/// serializes. If an exception is thrown before the stream is truncated, it is swallowed
		/// and the stored metadata stays as it was.
		/// </summary>
		internal void ShowFunction(PdfDocumentInformation documentInformation)
		{
			XmlDocument xmpDocument = new XmlDocument();
			XmlDocument otherXmpDocument = new XmlDocument();

			try
			{
				XmlNameCache cache = new XmlNameCache();

				// Only a non-empty stream is parsed; for a new instance this is skipped and the
				// tree is built from scratch.
				if (xmpMetadataCosStream.InternalStream.Length > 0)
				{
					otherXmpDocument.Load(xmpMetadataCosStream.DecodedStream);

					// Only a root whose local name is xmpmeta is adopted as the whole document.
					// Any other parsed root is nested under a new x:xmpmeta below.
					if (otherXmpDocument.Root != null && otherXmpDocument.Root.Name.LocalName == "xmpmeta")
					{
						xmpDocument = otherXmpDocument;
						otherXmpDocument = null;
					}
				}

				// Root is still null either when nothing was loaded or when the loaded root was
				// not xmpmeta; in both cases a new x:xmpmeta wrapper is made.
				if (xmpDocument.Root == null)
				{
					xmpDocument.Root = new XmlNode(cache.GetName("x:xmpmeta"));
					xmpDocument.Root.Attributes = new Dictionary<XmlName, string>();
					xmpDocument.Root.Attributes[cache.GetName("xmlns:x")] = "adobe:ns:meta/";
					xmpDocument.Root.XmlNamespace = cache.GetName("xmlns:x");

					// add other valid xmp documents if exists
					if (otherXmpDocument != null && otherXmpDocument.Root != null)
					{
						// A parsed non-xmpmeta root, for example a bare rdf:RDF, becomes the
						// wrapper's child, so the rdf:RDF lookup below can find it instead of
						// adding a second one.
						xmpDocument.Root.ChildNodes.Add(otherXmpDocument.Root);
						otherXmpDocument.Root.ParentNode = xmpDocument.Root;
						otherXmpDocument = null;
					}
				}

				XmlNode rootNode = xmpDocument.Root;

				// Existing rdf:RDF is reused; otherwise one is created with its rdf namespace
				// declaration so the rdf: prefixes written below resolve.
				XmlNode rdfRdfNode = rootNode.SelectSingleNode(new string[] { "rdf:RDF" });
				if (rdfRdfNode == null)
				{
					rdfRdfNode = new XmlNode(cache.GetName("rdf:RDF"));
					rdfRdfNode.Attributes = new Dictionary<XmlName, string>();
					rdfRdfNode.Attributes[cache.GetName("xmlns:rdf")] = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
					rdfRdfNode.XmlNamespace = cache.GetName("xmlns:rdf");
					xmpDocument.Root.ChildNodes.Add(rdfRdfNode);
					rdfRdfNode.ParentNode = xmpDocument.Root;
				}

				// Dublin Core
				XmlNode dcRdfDescriptionNode = rdfRdfNode.SelectSingleNode("rdf:Description", "xmlns:dc", null);
				// The description is found by the xmlns:dc attribute that the new node below also
				// carries, so a later run finds this node again.
				if (dcRdfDescriptionNode == null)
				{
					dcRdfDescriptionNode = new XmlNode(cache.GetName("rdf:Description"));
					dcRdfDescriptionNode.Attributes = new Dictionary<XmlName, string>();
					dcRdfDescriptionNode.Attributes[cache.GetName("rdf:about")] = "";
					dcRdfDescriptionNode.Attributes[cache.GetName("xmlns:dc")] = "http://purl.org/dc/elements/1.1/";
					rdfRdfNode.ChildNodes.Add(dcRdfDescriptionNode);
					dcRdfDescriptionNode.ParentNode = rdfRdfNode;

					// dc:format is added only when the description is created; an existing
					// description keeps whatever format entry it had.
					XmlNode dcFormatNode = new XmlNode(cache.GetName("dc:format"));
					dcFormatNode.Content = "application/pdf";
					dcRdfDescriptionNode.ChildNodes.Add(dcFormatNode);
					dcFormatNode.ParentNode = dcRdfDescriptionNode;
				}

				// Runs on found and new descriptions alike, so title, description, subject and
				// creator are refreshed on every call.
				WriteDublinCoreProperties(dcRdfDescriptionNode, cache, documentInformation);

				// PDF
				XmlNode pdfRdfDescriptionNode = rdfRdfNode.SelectSingleNode("rdf:Description", "xmlns:pdf", null);
				// Looked up by its xmlns:pdf attribute, matching the attribute set on a newly
				// created node.
				if (pdfRdfDescriptionNode == null)
				{
					pdfRdfDescriptionNode = new XmlNode(cache.GetName("rdf:Description"));
					pdfRdfDescriptionNode.Attributes = new Dictionary<XmlName, string>();
					pdfRdfDescriptionNode.Attributes[cache.GetName("rdf:about")] = "";
					pdfRdfDescriptionNode.Attributes[cache.GetName("xmlns:pdf")] = "http://ns.adobe.com/pdf/1.3/";
					rdfRdfNode.ChildNodes.Add(pdfRdfDescriptionNode);
					pdfRdfDescriptionNode.ParentNode = rdfRdfNode;
				}

				WritePdfProperties(pdfRdfDescriptionNode, cache, documentInformation);

				// XMP
				XmlNode xmpRdfDescriptionNode = rdfRdfNode.SelectSingleNode("rdf:Description", "xmlns:xmp", null);
				// Looked up by its xmlns:xmp attribute, matching the attribute set on a newly
				// created node.
				if (xmpRdfDescriptionNode == null)
				{
					xmpRdfDescriptionNode = new XmlNode(cache.GetName("rdf:Description"));
					xmpRdfDescriptionNode.Attributes = new Dictionary<XmlName, string>();
					xmpRdfDescriptionNode.Attributes[cache.GetName("rdf:about")] = "";
					xmpRdfDescriptionNode.Attributes[cache.GetName("xmlns:xmp")] = "http://ns.adobe.com/xap/1.0/";
					rdfRdfNode.ChildNodes.Add(xmpRdfDescriptionNode);
					xmpRdfDescriptionNode.ParentNode = rdfRdfNode;
				}

				WriteXmpBasicProperties(xmpRdfDescriptionNode, cache, documentInformation);

				// PDF/A
				if (enableXmpMetadataForPdfA)
				{
					// An existing pdfaExtension description decides the branch: update it in
					// place, or append the raw template.
					XmlNode pdfaRdfDescriptionNode = rdfRdfNode.SelectSingleNode("rdf:Description", "xmlns:pdfaExtension", null);
					if (pdfaRdfDescriptionNode != null)
					{
						XmlNode pdfaIdPdfaSchemaRdfDescriptionNode = rdfRdfNode.SelectSingleNode("rdf:Description", "xmlns:pdfaid", null);
						if (pdfaIdPdfaSchemaRdfDescriptionNode != null)
						{
							// A separate pdfaid description is removed so part and conformance
							// appear only once, inside the extension description updated next.
							if (pdfaIdPdfaSchemaRdfDescriptionNode != pdfaRdfDescriptionNode)
							{
								rdfRdfNode.ChildNodes.Remove(pdfaIdPdfaSchemaRdfDescriptionNode);
							}
						}

						UpdatePdfAExtension(pdfaRdfDescriptionNode, cache);
					}
					else
					{
						XmlNode existingPdfaIdNode = rdfRdfNode.SelectSingleNode("rdf:Description", "xmlns:pdfaid", null);
						if (existingPdfaIdNode != null)
						{
							// Any older pdfaid description loses its part and conformance
							// children, because the template appended below carries its own.
							existingPdfaIdNode.ChildNodes.Remove(existingPdfaIdNode.SelectSingleNode("pdfaid:part"));
							existingPdfaIdNode.ChildNodes.Remove(existingPdfaIdNode.SelectSingleNode("pdfaid:conformance"));
						}

						// The template is formatted with the current part and conformance, e.g.
						// "1" and "B".
						string pdfaIdPdfaSchemaRdfDescription = string.Format(xmpAS, xmpMetadataPdfFormatPart, xmpMetadataPdfFormatConformance);
						// The formatted text goes in as a raw node, written as-is rather than
						// built node by node.
						pdfaRdfDescriptionNode = new XmlRawNode(pdfaIdPdfaSchemaRdfDescription);
						rdfRdfNode.ChildNodes.Add(pdfaRdfDescriptionNode);
						pdfaRdfDescriptionNode.ParentNode = rdfRdfNode;
					}
				}

				// The packet is written apart first, so an error while writing it leaves the old
				// content whole instead of an empty or partial packet.
				var packet = new System.IO.MemoryStream();

				// see XMP spec part 3: http://www.adobe.com/devnet/xmp/pdfs/XMPSpecificationPart3.pdf
				// see xpacket format: http://www.adobe.com/devnet/xmp/sdump/pdfs/XMPSpecificationPart2.pdf
				PdfTokenWriter.WriteText(packet, "<?xpacket begin=\"\" id=\"W5M0MpCehiHzreSzNTczkc9d\"?>\r\n");

				// XmlWriterSettings control the packet body: UTF-8, indented output, no character
				// validation and no XML declaration. With no declaration, the xpacket processing
				// instruction written above stays the first thing in the packet. With
				// CheckCharacters off, characters not allowed in XML are written rather than
				// raising an exception.
				var settings = new System.Xml.XmlWriterSettings();
				settings.Encoding = Encoding.UTF8;
				settings.Indent = true;
				settings.CheckCharacters = false;
				settings.OmitXmlDeclaration = true;

				var xmlWriter = System.Xml.XmlWriter.Create(packet, settings);
				// The whole tree is serialized from the root into the buffer, after the xpacket
				// header already written there.
				xmpDocument.Root.Save(xmlWriter);

				// The flush is needed because XmlWriter buffers output. Without it, the xpacket
				// trailer written next could land before the XML body.
				xmlWriter.Flush();

				PdfTokenWriter.WriteText(packet, "\r\n<?xpacket end=\"w\"?>");

				// The stream is truncated before the packet goes in, so a new packet shorter than
				// the old one leaves no stale bytes at the end.
				xmpMetadataCosStream[PdfNames.Filter] = null;
				// Truncation follows the Filter removal so the stream holds only the plain packet
				// bytes.
				xmpMetadataCosStream.InternalStream.SetLength(0);
				// The finished buffer is copied in one step only after serialization succeeded.
				packet.WriteTo(xmpMetadataCosStream.InternalStream);
			}
			catch { }
		}

		/// <summary>
		/// Refreshes Dublin Core entries on the given description. Title and description each
		/// become an rdf:Alt with a single x-default entry. Subject becomes an rdf:Bag built from
		/// the keywords. Creator becomes an rdf:Seq holding the whole Author string as one entry.
		/// </summary>
		private void WriteDublinCoreProperties(XmlNode rdfDescriptionNode, XmlNameCache cache, PdfDocumentInformation documentInformation)
		{
			#region dc:title

			// An existing dc:title is reused, and its children are cleared below so entries in
			// other languages are dropped as well.
			XmlNode dcTitleNode = rdfDescriptionNode.SelectSingleNode("dc:title");
			if (dcTitleNode == null)
			{
				dcTitleNode = new XmlNode(cache.GetName("dc:title"));
				rdfDescriptionNode.ChildNodes.Add(dcTitleNode);
				dcTitleNode.ParentNode = rdfDescriptionNode;
			}

			// clear child nodes
			dcTitleNode.ChildNodes.Clear();

			XmlNode dcTitleRdfAltXmlNode = new XmlNode(cache.GetName("rdf:Alt"));
			dcTitleNode.ChildNodes.Add(dcTitleRdfAltXmlNode);
			dcTitleRdfAltXmlNode.ParentNode = dcTitleNode;

			XmlNode dcTitleRdfliXmlNode = new XmlNode(cache.GetName("rdf:li"));
			dcTitleRdfAltXmlNode.ChildNodes.Add(dcTitleRdfliXmlNode);
			dcTitleRdfliXmlNode.ParentNode = dcTitleRdfAltXmlNode;
			dcTitleRdfliXmlNode.Attributes = new Dictionary<XmlName, string>();
			dcTitleRdfliXmlNode.Attributes[cache.GetName("xml:lang")] = "x-default";
			// The li carries xml:lang="x-default", making the Title the default-language
			// alternative.
			dcTitleRdfliXmlNode.Content = documentInformation.Title;

			#endregion

			#region dc:description

			XmlNode dcDescriptionNode = rdfDescriptionNode.SelectSingleNode("dc:description");
			if (dcDescriptionNode == null)
			{
				dcDescriptionNode = new XmlNode(cache.GetName("dc:description"));
				rdfDescriptionNode.ChildNodes.Add(dcDescriptionNode);
				dcDescriptionNode.ParentNode = rdfDescriptionNode;
			}

			// clear child nodes
			dcDescriptionNode.ChildNodes.Clear();

			XmlNode dcDescriptionRdfAltXmlNode = new XmlNode(cache.GetName("rdf:Alt"));
			dcDescriptionNode.ChildNodes.Add(dcDescriptionRdfAltXmlNode);
			dcDescriptionRdfAltXmlNode.ParentNode = dcDescriptionNode;

			XmlNode dcDescriptionRdfliXmlNode = new XmlNode(cache.GetName("rdf:li"));
			dcDescriptionRdfAltXmlNode.ChildNodes.Add(dcDescriptionRdfliXmlNode);
			dcDescriptionRdfliXmlNode.ParentNode = dcDescriptionRdfAltXmlNode;
			dcDescriptionRdfliXmlNode.Attributes = new Dictionary<XmlName, string>();
			dcDescriptionRdfliXmlNode.Attributes[cache.GetName("xml:lang")] = "x-default";
			// dc:description takes the Subject value, not the Keywords.
			dcDescriptionRdfliXmlNode.Content = documentInformation.Subject;

			#endregion

			#region dc:subject

			// With empty keywords the block is skipped, so an existing dc:subject is left
			// unchanged rather than cleared.
			if (documentInformation.Keywords.Length > 0)
			{
				XmlNode dcSubjectNode = rdfDescriptionNode.SelectSingleNode("dc:subject");
				if (dcSubjectNode == null)
				{
					dcSubjectNode = new XmlNode(cache.GetName("dc:subject"));
					rdfDescriptionNode.ChildNodes.Add(dcSubjectNode);
					dcSubjectNode.ParentNode = rdfDescriptionNode;
				}

				// clear child nodes
				dcSubjectNode.ChildNodes.Clear();

				// rdf:Bag
				XmlNode dcSubjectRdfBagNode = new XmlNode(cache.GetName("rdf:Bag"));
				dcSubjectNode.ChildNodes.Add(dcSubjectRdfBagNode);
				dcSubjectRdfBagNode.ParentNode = dcSubjectNode;

				// Splits on commas and semicolons, then trims each part. "pdf, xmp;tools" gives
				// three entries: pdf, xmp, tools. "a,,b" gives an empty middle entry, since empty
				// parts are kept.
				var keywords = documentInformation.Keywords.Split(new char[] { ',', ';' });

				for (int i = 0; i < keywords.Length; i++)
				{
					var dcSubjectRdfliNode = new XmlNode(cache.GetName("rdf:li"));
					dcSubjectRdfBagNode.ChildNodes.Add(dcSubjectRdfliNode);
					dcSubjectRdfliNode.ParentNode = dcSubjectRdfBagNode;
					dcSubjectRdfliNode.Content = keywords[i].Trim();
				}
			}

			#endregion

			#region dc:creator

			XmlNode dcCreatorNode = rdfDescriptionNode.SelectSingleNode("dc:creator");
			if (dcCreatorNode == null)
			{
				dcCreatorNode = new XmlNode(cache.GetName("dc:creator"));
				rdfDescriptionNode.ChildNodes.Add(dcCreatorNode);
				dcCreatorNode.ParentNode = rdfDescriptionNode;
			}

			// clear child nodes
			dcCreatorNode.ChildNodes.Clear();

			// rdf:Seq
			XmlNode dcCreatorRdfSeqNode = new XmlNode(cache.GetName("rdf:Seq"));
			dcCreatorNode.ChildNodes.Add(dcCreatorRdfSeqNode);
			dcCreatorRdfSeqNode.ParentNode = dcCreatorNode;

			// rdf:li
			XmlNode dcCreatorRdfliNode = new XmlNode(cache.GetName("rdf:li"));
			dcCreatorRdfSeqNode.ChildNodes.Add(dcCreatorRdfliNode);
			dcCreatorRdfliNode.ParentNode = dcCreatorRdfSeqNode;
			// The Author string is stored as one entry and is not split, even if it names several
			// people.
			dcCreatorRdfliNode.Content = documentInformation.Author;

			#endregion
		}

		/// <summary>
		/// Writes pdf:Keywords and pdf:Producer. It reuses an existing node and overwrites its
		/// content, or adds a new node.
		/// </summary>
		private void WritePdfProperties(XmlNode rdfDescriptionNode, XmlNameCache cache, PdfDocumentInformation documentInformation)
		{
			#region pdf:Keywords

			XmlNode pdfKeywordsNode = rdfDescriptionNode.SelectSingleNode("pdf:Keywords");
			if (pdfKeywordsNode == null)
			{
				pdfKeywordsNode = new XmlNode(cache.GetName("pdf:Keywords"));
				rdfDescriptionNode.ChildNodes.Add(pdfKeywordsNode);
				pdfKeywordsNode.ParentNode = rdfDescriptionNode;
			}

			// Unlike dc:subject, this keeps the keywords as the original unsplit string, including
			// an empty one.
			pdfKeywordsNode.Content = documentInformation.Keywords;

			#endregion

			#region pdf:Producer

			XmlNode pdfProducerNode = rdfDescriptionNode.SelectSingleNode("pdf:Producer");
			if (pdfProducerNode == null)
			{
				pdfProducerNode = new XmlNode(cache.GetName("pdf:Producer"));
				rdfDescriptionNode.ChildNodes.Add(pdfProducerNode);
				pdfProducerNode.ParentNode = rdfDescriptionNode;
			}

			pdfProducerNode.Content = documentInformation.Producer;

			#endregion
		}

		/// <summary>
		/// Writes xmp:CreatorTool, xmp:CreateDate and xmp:ModifyDate. It overwrites existing nodes
		/// or adds missing ones, so values from an earlier packet are replaced.
		/// </summary>
		private void WriteXmpBasicProperties(XmlNode parentXmlNode, XmlNameCache cache, PdfDocumentInformation documentInformation)
		{
			#region xmp:CreatorTool

			XmlNode xmpCreatorToolNode = parentXmlNode.SelectSingleNode("xmp:CreatorTool");
			if (xmpCreatorToolNode == null)
			{
				xmpCreatorToolNode = new XmlNode(cache.GetName("xmp:CreatorTool"));
				parentXmlNode.ChildNodes.Add(xmpCreatorToolNode);
				xmpCreatorToolNode.ParentNode = parentXmlNode;
			}

			// CreatorTool takes the Creator value, while Producer went to pdf:Producer above.
			xmpCreatorToolNode.Content = documentInformation.Creator;

			#endregion

			#region xmp:CreateDate

			XmlNode xmpCreateDateNode = parentXmlNode.SelectSingleNode("xmp:CreateDate");
			if (xmpCreateDateNode == null)
			{
				xmpCreateDateNode = new XmlNode(cache.GetName("xmp:CreateDate"));
				parentXmlNode.ChildNodes.Add(xmpCreateDateNode);
				xmpCreateDateNode.ParentNode = parentXmlNode;
			}

			// Dates are converted by PdfValueConverter.FormatXmpDate before being stored as XMP
			// text.
			xmpCreateDateNode.Content = PdfValueConverter.FormatXmpDate(documentInformation.CreationDate);

			#endregion

			#region xmp:ModifyDate

			XmlNode xmpModifyDateNode = parentXmlNode.SelectSingleNode("xmp:ModifyDate");
			if (xmpModifyDateNode == null)
			{
				xmpModifyDateNode = new XmlNode(cache.GetName("xmp:ModifyDate"));
				parentXmlNode.ChildNodes.Add(xmpModifyDateNode);
				xmpModifyDateNode.ParentNode = parentXmlNode;
			}

			xmpModifyDateNode.Content = PdfValueConverter.FormatXmpDate(documentInformation.ModifyDate);

			#endregion
		}

		/// <summary>
		/// Brings an existing pdfaExtension description up to date. It sets the three namespace
		/// declarations, writes part and conformance as child elements and makes sure a
		/// pdfaExtension:schemas child exists. Nodes and attributes already present are
		/// overwritten, not duplicated.
		/// </summary>
		private void UpdatePdfAExtension(XmlNode parentXmlNode, XmlNameCache cache)
		{
			EnsureNamespace(parentXmlNode, "pdfaid", "http://www.aiim.org/pdfa/ns/id/", cache);
			EnsureNamespace(parentXmlNode, "pdfaSchema", "http://www.aiim.org/pdfa/ns/schema#", cache);
			EnsureNamespace(parentXmlNode, "pdfaProperty", "http://www.aiim.org/pdfa/ns/property#", cache);

			SetChildNodeContent(parentXmlNode, "pdfaid:part", xmpMetadataPdfFormatPart, cache);
			SetChildNodeContent(parentXmlNode, "pdfaid:conformance", xmpMetadataPdfFormatConformance, cache);

			GetOrAddChildNode(parentXmlNode, "pdfaExtension:schemas", cache);
		}

		/// <summary>
		/// Leaves the xmlns:prefix attribute equal to namespaceUri, whether it was missing,
		/// different or already equal. The node's Attributes dictionary must exist, since it is
		/// read and written directly.
		/// </summary>
		private void EnsureNamespace(XmlNode parentXmlNode,
							  string prefix,
							  string namespaceUri,
							  XmlNameCache cache)
		{
			var xmlNamepace = cache.GetName("xmlns:" + prefix);

			if (parentXmlNode.Attributes.ContainsKey(xmlNamepace))
			{
				var namespaceUriInAttributes = parentXmlNode.Attributes[xmlNamepace];
				if (namespaceUriInAttributes != namespaceUri)
				{
					parentXmlNode.Attributes[xmlNamepace] = namespaceUri;
				}
			}
			else
			{
				// add namespace
				parentXmlNode.Attributes[xmlNamepace] = namespaceUri;
			}
		}

		/// <summary>
		/// Returns the first matching child if there is one; otherwise it appends a new node with
		/// that name at the end of the parent's children.
		/// </summary>
		private XmlNode GetOrAddChildNode(XmlNode parentXmlNode, string element, XmlNameCache cache)
		{
			var elementXmlNode = parentXmlNode.SelectSingleNode(element);
			if (elementXmlNode == null)
			{
				elementXmlNode = new XmlNode(cache.GetName(element));
				parentXmlNode.ChildNodes.Add(elementXmlNode);
			}

			return elementXmlNode;
		}

		/// <summary>
		/// Find-or-add followed by a content overwrite, so calling it twice with the same element
		/// changes one node, not two.
		/// </summary>
		private XmlNode SetChildNodeContent(XmlNode parentXmlNode,
								   string element,
								   string elementContent,
								   XmlNameCache cache)
		{
			var elementXmlNode = GetOrAddChildNode(parentXmlNode, element, cache);
			elementXmlNode.Content = elementContent;

			return elementXmlNode;
		}

		/// <summary>
		/// Ensures an rdf:Bag under the node and fills it with three schema entries: PDF, XMP Media
		/// Management and PDF/A ID. Each entry is located by its namespace URI, so running it again
		/// updates the same three items.
		/// </summary>
		private void UpdatePdfASchemas(XmlNode parentXmlNode, XmlNameCache cache)
		{
			var pdfaSchemaPropertyRdfBagXmlNode = GetOrAddChildNode(parentXmlNode, "rdf:Bag", cache);

			// ---- PDF/A schema for PDF extension schema
			UpdatePdfSchema(pdfaSchemaPropertyRdfBagXmlNode.ChildNodes, cache);
			// ---- PDF/A schema for XMP Media Management Schema
			UpdateXmpMediaManagementSchema(pdfaSchemaPropertyRdfBagXmlNode.ChildNodes, cache);
			// ---- PDF/A schema for PDF ID Schema  (mandatory for all PDF/A)
			UpdatePdfAIdSchema(pdfaSchemaPropertyRdfBagXmlNode.ChildNodes, cache);
		}

		/// <summary>
		/// Locates the bag item whose pdfaSchema:namespaceURI is the PDF namespace, or appends a
		/// new one. It then sets prefix and schema name and makes sure the Trapped property entry
		/// exists in its rdf:Seq.
		/// </summary>
		private void UpdatePdfSchema(List<XmlNode> xmlNodes, XmlNameCache cache)
		{
			var pdfaSchemaPropertyElementRdfBagPdfaSchemaNamespaceUriXmlNode = FindOrAddNodeWithContent(xmlNodes, "pdfaSchema:namespaceURI", "http://ns.adobe.com/pdf/1.3/", cache);
			SetChildNodeContent(pdfaSchemaPropertyElementRdfBagPdfaSchemaNamespaceUriXmlNode, "pdfaSchema:namespaceURI", "http://ns.adobe.com/pdf/1.3/", cache);
			SetChildNodeContent(pdfaSchemaPropertyElementRdfBagPdfaSchemaNamespaceUriXmlNode, "pdfaSchema:prefix", "pdf", cache);
			SetChildNodeContent(pdfaSchemaPropertyElementRdfBagPdfaSchemaNamespaceUriXmlNode, "pdfaSchema:schema", "Adobe PDF Schema", cache);

			var pdfaSchemaPropertyXmlNode = GetOrAddChildNode(pdfaSchemaPropertyElementRdfBagPdfaSchemaNamespaceUriXmlNode, "pdfaSchema:property", cache);
			var pdfaSchemaPropertySeqXmlNode = GetOrAddChildNode(pdfaSchemaPropertyXmlNode, "rdf:Seq", cache);

			UpdatePdfAProperty(pdfaSchemaPropertySeqXmlNode.ChildNodes,
							 "Trapped",
							 "internal",
							 "A name object indicating whether the document has been modified to include trapping information",
							 "Text",
							 cache);
		}

		/// <summary>
		/// Same pattern for the XMP Media Management namespace, describing a single InstanceID
		/// property of type URI.
		/// </summary>
		private void UpdateXmpMediaManagementSchema(List<XmlNode> xmlNodes, XmlNameCache cache)
		{
			var pdfaSchemaPropertyElementRdfBagPdfaSchemaNamespaceUriXmlNode = FindOrAddNodeWithContent(xmlNodes, "pdfaSchema:namespaceURI", "http://ns.adobe.com/xap/1.0/mm/", cache);
			SetChildNodeContent(pdfaSchemaPropertyElementRdfBagPdfaSchemaNamespaceUriXmlNode, "pdfaSchema:namespaceURI", "http://ns.adobe.com/xap/1.0/mm/", cache);
			SetChildNodeContent(pdfaSchemaPropertyElementRdfBagPdfaSchemaNamespaceUriXmlNode, "pdfaSchema:prefix", "xmpMM", cache);
			SetChildNodeContent(pdfaSchemaPropertyElementRdfBagPdfaSchemaNamespaceUriXmlNode, "pdfaSchema:schema", "XMP Media Management Schema", cache);

			var pdfaSchemaPropertyXmlNode = GetOrAddChildNode(pdfaSchemaPropertyElementRdfBagPdfaSchemaNamespaceUriXmlNode, "pdfaSchema:property", cache);
			var pdfaSchemaPropertySeqXmlNode = GetOrAddChildNode(pdfaSchemaPropertyXmlNode, "rdf:Seq", cache);

			// ------ PDF/A Extension schema for InstanceID property
			UpdatePdfAProperty(pdfaSchemaPropertySeqXmlNode.ChildNodes,
							 "InstanceID",
							 "internal",
							 "UUID based identifier for specific incarnation of a document",
							 "URI",
							 cache);
		}

		/// <summary>
		/// Same pattern for the PDF/A ID namespace, describing part (Integer), amd (Text) and
		/// conformance (Text). Each is matched by name, so reruns update the three entries.
		/// </summary>
		private void UpdatePdfAIdSchema(List<XmlNode> xmlNodes, XmlNameCache cache)
		{
			var pdfaSchemaPropertyElementRdfBagPdfaSchemaNamespaceUriXmlNode = FindOrAddNodeWithContent(xmlNodes, "pdfaSchema:namespaceURI", "http://www.aiim.org/pdfa/ns/id/", cache);
			SetChildNodeContent(pdfaSchemaPropertyElementRdfBagPdfaSchemaNamespaceUriXmlNode, "pdfaSchema:namespaceURI", "http://www.aiim.org/pdfa/ns/id/", cache);
			SetChildNodeContent(pdfaSchemaPropertyElementRdfBagPdfaSchemaNamespaceUriXmlNode, "pdfaSchema:prefix", "pdfaid", cache);
			SetChildNodeContent(pdfaSchemaPropertyElementRdfBagPdfaSchemaNamespaceUriXmlNode, "pdfaSchema:schema", "PDF/A ID Schema", cache);

			var pdfaSchemaPropertyXmlNode = GetOrAddChildNode(pdfaSchemaPropertyElementRdfBagPdfaSchemaNamespaceUriXmlNode, "pdfaSchema:property", cache);
			var pdfaSchemaPropertySeqXmlNode = GetOrAddChildNode(pdfaSchemaPropertyXmlNode, "rdf:Seq", cache);

			// ------ PDF/A Identification schema
			UpdatePdfAProperty(pdfaSchemaPropertySeqXmlNode.ChildNodes,
							 "part",
							 "internal",
							 "Part of PDF/A standard",
							 "Integer",
							 cache);
			UpdatePdfAProperty(pdfaSchemaPropertySeqXmlNode.ChildNodes,
							 "amd",
							 "internal",
							 "Amendment of PDF/A standard",
							 "Text",
							 cache);
			UpdatePdfAProperty(pdfaSchemaPropertySeqXmlNode.ChildNodes,
							 "conformance",
							 "internal",
							 "Conformance level of PDF/A standard",
							 "Text",
							 cache);
		}

		/// <summary>
		/// Matches the property entry by its pdfaProperty:name text and then rewrites all four
		/// fields. A renamed entry therefore would not match, and a new entry would be appended.
		/// </summary>
		private void UpdatePdfAProperty(List<XmlNode> xmlNodes,
							  string name,
							  string category,
							  string description,
							  string valueType,
							  XmlNameCache cache)
		{
			var pdfaIdPropertyElementXmlNode = FindOrAddNodeWithContent(xmlNodes, "pdfaProperty:name", name, cache);

			SetChildNodeContent(pdfaIdPropertyElementXmlNode, "pdfaProperty:category", category, cache);
			SetChildNodeContent(pdfaIdPropertyElementXmlNode, "pdfaProperty:description", description, cache);
			SetChildNodeContent(pdfaIdPropertyElementXmlNode, "pdfaProperty:name", name, cache);
			SetChildNodeContent(pdfaIdPropertyElementXmlNode, "pdfaProperty:valueType", valueType, cache);
		}

		private XmlNode FindOrAddNodeWithContent(List<XmlNode> xmlNodes,
									 string element,
									 string elementContent,
									 XmlNameCache cache)
		{
			XmlNode xmlNode = null;

			for (int i = 0; i < xmlNodes.Count; i++)
			{
				var nameXmlNode = xmlNodes[i].SelectSingleNode(element);
				if (nameXmlNode != null && nameXmlNode.Content == elementContent)
				{
					xmlNode = xmlNodes[i];
					break;
				}
			}

			if (xmlNode == null)
			{
				xmlNode = AddResourceListItem(xmlNodes, cache);
			}

			return xmlNode;
		}

		/// <summary>
		/// Creates an rdf:li with parseType="Resource", so its child elements are read as
		/// properties of one resource. The item is appended at the end of the list.
		/// </summary>
		private XmlNode AddResourceListItem(List<XmlNode> xmlNodes, XmlNameCache cache)
		{
			var xmlNode = new XmlNode(cache.GetName("rdf:li"));
			xmlNode.Attributes[cache.GetName("rdf:parseType")] = "Resource";
			xmlNodes.Add(xmlNode);

			return xmlNode;
		}
	}
}
