using System;
using System.Collections.Generic;
using Mivoza.Pdf.Content;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics.Operators;

namespace Mivoza.Pdf.Pcl
{
    /// <summary>
    /// Class BatesContentParser.
    /// </summary>
    internal class BatesContentParser : PdfContentParser
    {
        /// <summary>
        /// The _enable bookmark stack
        /// </summary>
        private Boolean _enableBookmarkStack;
        /// <summary>
        /// The _buffer
        /// </summary>
        private Byte[] _buffer;
        /// <summary>
        /// The _output stream
        /// </summary>
        private PdfBlockStream _outputStream;
        /// <summary>
        /// The _deep
        /// </summary>
        private Int32 _deep;
        /// <summary>
        /// The _bookmark start position
        /// </summary>
        private Int64 _bookmarkStartPosition;
        /// <summary>
        /// The _bookmark names
        /// </summary>
        private List<String> _bookmarkNames;
        /// <summary>
        /// The form XObjects currently being parsed
        /// </summary>
        private List<Object> _formStack;

        /// <summary>
        /// Initializes a new instance of the <see cref="BatesContentParser"/> class.
        /// </summary>
        internal BatesContentParser()
        {
            _bookmarkNames = new List<String>();
            _formStack = new List<Object>();
            _outputStream = new PdfBlockStream();
            // Scratch buffer for copying an operator's original bytes to the output in chunks of
            // at most 16384 bytes.
            _buffer = new Byte[16384];
            _deep = 0;
            // -1 means no /BatesN block is open. Any value of 0 or more is the start offset of the
            // open block's opening operator.
            _bookmarkStartPosition = -1;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [filter bookmarks].
        /// </summary>
        /// <value><c>true</c> if [filter bookmarks]; otherwise, <c>false</c>.</value>
        internal Boolean EnableBookmarkStack
        {
            get
            {
                return _enableBookmarkStack;
            }
            set
            {
                _enableBookmarkStack = value;
            }
        }

        /// <summary>
        /// Gets or sets the output stream.
        /// </summary>
        /// <value>The output stream.</value>
        internal PdfBlockStream OutputStream
        {
            get
            {
                return _outputStream;
            }
            set
            {
                _outputStream = value;
            }
        }

        /// <summary>
        /// Gets the bookmark names.
        /// </summary>
        /// <value>The bookmark names.</value>
        internal List<String> BookmarkNames
        {
            get
            {
                return _bookmarkNames;
            }
        }

        /// <summary>
        /// Handles the operator.
        /// </summary>
        /// <param name="op">The op.</param>
        /// <param name="doubleOperands">The double operands.</param>
        /// <param name="objectOperands">The object operands.</param>
        public override void HandleOperator(PdfContentStreamOperatorType op, Double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            // EnableBookmarkStack picks the mode. When true, the parser copies content to the output and
            // drops the Bates blocks. When false, it only collects the /BatesN contents.
            if (_enableBookmarkStack)
            {
                StripBatesContent(op, doubleOperands, objectOperands);
            }
            else
            {
                CollectBatesContents(op, doubleOperands, objectOperands);
            }
        }

        /// <summary>
        /// Registers the vector.
        /// </summary>
        /// <param name="op">The op.</param>
        /// <param name="doubleOperands">The double operands.</param>
        /// <param name="objectOperands">The object operands.</param>
        internal void CollectBatesContents(PdfContentStreamOperatorType op, Double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            // Collect mode records the /Contents of /BatesN marked content, including inside form
            // XObjects drawn with Do.
            if (op == PdfContentStreamOperatorType.DisplayXObject)
            {
                var xObjectName = objectOperands[0] as PdfCosName;
                var xObject = base.FindXObjectInResources(Context as PdfCosDictionary, xObjectName);
                if (xObject != null)
                {
                    String subtype = xObject.GetString("/Subtype", "");
                    // A form that is already being parsed further up the chain is skipped, so a
                    // form that draws itself cannot recurse without end.
                    if (subtype == "/Form" && !IsFormOpen(xObject))
                    {
                        var contentStreamParser = new BatesContentParser();
                        // The nested parser sees the current context as the form's Parent only
                        // while it runs. The link is removed again afterwards.
                        xObject[PdfNames.Parent] = Context as PdfCosDictionary;
                        contentStreamParser.Context = xObject;
                        contentStreamParser.EnableBookmarkStack = _enableBookmarkStack;
                        // The stack is shared by every nested parser, so the cycle check covers
                        // the whole chain of open forms.
                        contentStreamParser._formStack = _formStack;
                        _formStack.Add(xObject);
                        try
                        {
                            contentStreamParser.ParseContent(xObject.DecodedStream, false, true);
                        }
                        finally
                        {
                            // Popping in finally keeps the shared stack balanced even when the
                            // nested parse throws.
                            _formStack.RemoveAt(_formStack.Count - 1);
                        }
                        xObject[PdfNames.Parent] = null;

                        // Names from the form are appended after those already found, so document
                        // order is kept.
                        for (Int32 i = 0; i < contentStreamParser.BookmarkNames.Count; i++)
                        {
                            _bookmarkNames.Add(contentStreamParser.BookmarkNames[i]);
                        }
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.BeginImage)
            {
                #region INLINE IMAGES
                //Skip the inline image data up to the EI operator.
                objectParser.ReadDictionary(workBuffer, 0, 0);
                // Inline image data is skipped byte by byte. A CR directly followed by LF counts
                // as one line break.
                int curByte = objectParser.Stream.ReadByte();
                if ((curByte == 13) && (objectParser.Stream.Peek() == 10)) //Skip!
                    curByte = objectParser.Stream.ReadByte();
                int byteBefore1 = 0;							//byte before the EI
                while (curByte != -1)
                {
                    if (curByte == 'E')
                    {
                        curByte = objectParser.Stream.ReadByte();
                        // "EI" only counts as the end when the next byte passes
                        // PdfByteUtility.IsWhitespace. This keeps an "EI" pair inside the image
                        // bytes from ending the skip.
                        if ((curByte == 'I') && (PdfByteUtility.IsWhitespace(objectParser.Stream.Peek())))  //EI must be followed by SPACE.
                        {
                            // The byte before "E" must also pass that check or be '>'; otherwise
                            // scanning goes on.
                            if ((PdfByteUtility.IsWhitespace(byteBefore1)) || (byteBefore1 == '>'))
                            {
                                break;
                            }
                            if (byteBefore1 == '~')
                            {
                                // A '~' right before the "EI" leaves the method at once rather
                                // than just ending the loop.
                                return;
                            }
                        }
                    }
                    byteBefore1 = curByte;
                    curByte = objectParser.Stream.ReadByte();
                }
                #endregion
            }
            else if (op == PdfContentStreamOperatorType.BeginMarkedContentPropertyList)
            {
                //manage batesNumbering
                if (objectOperands.Count > 1)
                {
                    var props = objectOperands[1] as PdfCosDictionary;
                    if (props != null)
                    {
                        // Only marked content with /Subtype /BatesN counts, and an empty /Contents
                        // is ignored.
                        var subtype = props.GetString("/Subtype", "");
                        if (subtype == "/BatesN")
                        {
                            var contents = props.GetString("/Contents", "");
                            if (contents != "")
                            {
                                _bookmarkNames.Add(contents);
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Determines whether the form XObject is already being parsed.
        /// </summary>
        /// <param name="form">The form.</param>
        /// <returns><c>true</c> if the form is being parsed; otherwise, <c>false</c>.</returns>
        private Boolean IsFormOpen(Object form)
        {
            for (Int32 i = 0; i < _formStack.Count; i++)
            {
                if (ReferenceEquals(_formStack[i], form))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Loads the directory.
        /// </summary>
        /// <param name="op">The op.</param>
        /// <param name="doubleOperands">The double operands.</param>
        /// <param name="objectOperands">The object operands.</param>
        internal void StripBatesContent(PdfContentStreamOperatorType op, Double[] doubleOperands, List<PdfCosObject> objectOperands)
        {
            // Strip mode copies every operator's original bytes to the output unless it lies
            // inside a /BatesN block. Nothing of such a block is written.
            Int64 operatorLength = operatorEndIndex - operatorStartIndex;

            if (op == PdfContentStreamOperatorType.BeginMarkedContentPropertyList)
            {
                // _deep counts open marked-content levels inside a Bates block. Nested BDC/BMC
                // raise it, so only the matching EMC closes the block.
                if (_deep > 0)
                {
                    _deep++;
                }
                else if (objectOperands.Count > 1)
                {
                    //manage batesNumbering
                    var props = objectOperands[1] as PdfCosDictionary;

                    if (props != null)
                    {
                        var subtype = props.GetString("/Subtype", "");
                        if (subtype == "/BatesN")
                        {
                            // The block opens here. This operator is not copied, because _deep is
                            // now above zero.
                            _deep++;
                            _bookmarkStartPosition = operatorStartIndex;
                        }
                    }
                }
            }
            else if (op == PdfContentStreamOperatorType.BeginMarkedContent)
            {
                if (_deep > 0)
                {
                    _deep++;
                }
            }
            else if (op == PdfContentStreamOperatorType.EndMarkedContent)
            {
                if (_deep > 0)
                {
                    _deep--;
                }
            }

            // Only operators outside any Bates block reach the output.
            if (_deep == 0)
            {
                // An EMC is copied unless it is the one that just closed a Bates block.
                if ((op != PdfContentStreamOperatorType.EndMarkedContent) || ((op == PdfContentStreamOperatorType.EndMarkedContent) && _bookmarkStartPosition < 0))
                {
                    base.HandleOperator(op, doubleOperands, objectOperands);

                    // The stream is rewound to the operator's start so its exact source bytes are
                    // copied, not a re-serialised form.
                    objectParser.Stream.Position = operatorStartIndex;
                    while (operatorLength > 0)
                    {
                        Int32 nLen = (Int32)Math.Min(operatorLength, _buffer.Length);
                        // Read may return fewer bytes than asked, so the remaining length is
                        // reduced by the count actually read.
                        nLen = objectParser.Stream.Read(_buffer, 0, nLen);
                        _outputStream.Write(_buffer, 0, nLen);
                        operatorLength = operatorLength - nLen;
                    }
                }
                if (op == PdfContentStreamOperatorType.EndMarkedContent && _bookmarkStartPosition >= 0)
                {
                    // Once the closing EMC has been dropped, later EMCs are copied normally again.
                    _bookmarkStartPosition = -1;
                }
            }
        }
    }
}
