/*
 * Evaluates a PDF function of type 4, a PostScript calculator function. The stream's decoded bytes
 * are tokenized once into a flat list of instructions, and a small interpreter runs that list
 * against an operand stack on each Calculate call. ParseProcedure turns numbers and operator
 * keywords into instructions. For each brace group it reserves four slots, which it later fills
 * with the if or ifelse operator and with jump targets pointing at the branch bodies and at the
 * instruction after them. Execute walks the list from a given index and recurses into branch
 * bodies, and each body ends in a return instruction. Calculate clamps the inputs to the domain,
 * pushes them, runs the program from index 0, then pops the outputs and clamps them to the range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.PdfFunctions
{
    /// <summary>
    /// The underlying dictionary must be a PdfCosStream, since PostScript and ListDirectory cast it
    /// to one.
    /// </summary>
    public class PdfPostScriptFunction : PdfFunction
    {
        /// <summary>
        /// Operator instructions store a position in this array, and Execute maps that position
        /// back to a name before dispatching. The order itself carries no meaning, but every name
        /// the parser or Execute looks up with Array.IndexOf must be present, because a missing
        /// entry yields -1.
        /// </summary>
        private static string[] operatorNames = new string[]{"abs", "add", "and", "atan", "bitshift", "ceiling", "copy", "cos", "cvi", "cvr", "div", "dup", "eq", "exch", "exp", "false", "floor", "ge", "gt", "idiv", "index", "le", "ln", "log", "lt", "mod", "mul", "ne", "neg", "not", "or", "pop", "roll", "round", "sin", "sqrt", "sub", "true", "truncate", "xor", "if", "ifelse", "return"};
        /// <summary>
        /// Stays null until ListDirectory runs. After that it is reused by every Calculate call and
        /// is never rebuilt, so assigning PostScript later does not change the parsed program.
        /// </summary>
        private List<Instruction> instructions;

        /// <summary>
        /// Parses the stream at once, unlike the public constructors, which leave parsing to the
        /// first Calculate call.
        /// </summary>
        internal PdfPostScriptFunction(PdfCosDictionary dictionary)
            :base(dictionary)
        {
            ListDirectory();
        }

        /// <summary>
        /// Creates new PdfPostScriptFunction instance.
        /// </summary>
        public PdfPostScriptFunction()
            : base(new PdfCosStream())
        {
            // Marks the new, empty stream as a PostScript calculator function by setting
            // FunctionType to 4.
            CosDictionary[PdfNames.FunctionType] = new PdfCosNumber(4);
        }

        /// <summary>
        /// Creates new PdfPostScriptFunction instance.
        /// </summary>
        /// <param name="postScript">Post script commands</param>
        public PdfPostScriptFunction(byte[] postScript): this()
        {
            // Goes through the setter, so a null array throws ArgumentNullException here. Parsing
            // still waits until Calculate calls ListDirectory.
            PostScript = postScript;
            CosDictionary[PdfNames.FunctionType] = new PdfCosNumber(4);
        }

        public byte[] PostScript
        {
            get
            {
                // Returns the stream's Stream bytes, while ListDirectory tokenizes DecodedStream
                // instead.
                return ((PdfCosStream)CosDictionary).Stream;
            }
            set
            {
                // A null value is rejected with the parameter name "Stream" rather than "value".
                if (value == null)
                {
                    throw new ArgumentNullException("Stream", "Stream cannot be null.");
                }
                ((PdfCosStream)CosDictionary).Stream = value;
            }
        }

        /// <summary>
        /// Builds the instruction list only on the first call; later calls return immediately
        /// because instructions is no longer null.
        /// </summary>
        internal void ListDirectory()
        {
            if (instructions == null)
            {
                instructions = new List<Instruction>();
                // This one buffer is reused for every token. NextToken returns the token's length,
                // and ParseNumber and Decode read only the first length bytes of it.
                byte[] buffer = new byte[64];
                Pcl.PdfTokenizer parser = new Pcl.PdfTokenizer(((PdfCosStream)CosDictionary).DecodedStream);
                // The result is ignored. A program wrapped in outer braces is parsed as a
                // procedure whose closing brace is followed by end of stream, so the call returns
                // false. By then the body and its return are already in the list, and the outer
                // four placeholder slots stay None, which Execute skips.
                ParseProcedure(parser, buffer);
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        public override double[] Calculate(double[] input)
        {
            // A new stack is made per call, so no operand state carries over between evaluations.
            ListDirectory();
            OperandStack stack = new OperandStack();

            double value;
            int i;

            // Domain and Range hold min/max pairs, so input or output i uses the entries at 2*i
            // and 2*i+1.
            int inputCount = DomainLength;
            int outputCount = RangeLength;
            double[] output = new double[outputCount];

            double[] domain = Domain;
            double[] range = Range;

            for(i = 0; i < inputCount; i++)
            {
                // Clamps each input into its domain pair before pushing it. For example, with
                // domain [0 1] an input of 1.5 becomes 1 and -0.2 becomes 0.
                value = (((input[i] > domain[2 * i + 1]) ? domain[2 * i + 1] : ((input[i] < domain[2 * i])) ? domain[2 * i] : input[i]));
                // Inputs are pushed in order, so the last input ends up on top of the stack.
                stack.PushNumber(value);
            }

            // Index 0 is the start of the whole program. Leading placeholder slots of type None
            // are passed over.
            Execute(stack, 0);

            // Pops from the last output down to the first, so output[0] receives the deepest of
            // the top outputCount values. If the program leaves 3 5 on the stack, output[0] is 3
            // and output[1] is 5. Popping an empty stack yields 0, which is then clamped like any
            // other value.
            for(i = outputCount - 1; i >= 0; i--)
            {
                value = stack.PopNumber();
                // Clamps to the range pair. For example, with range [0 1] a value of 1.2 becomes
                // 1.
                output[i] = (((value > range[2 * i + 1]) ? range[2 * i + 1] : ((value < range[2 * i])) ? range[2 * i] : value));
            }

            return output;
        }

        /// <summary>
        /// Appends instructions until a closing brace, where it adds a return and yields true, or
        /// until a failure or end of input, where it yields false. Nested braces are handled by
        /// recursion, and the caller's start and firstStart locals belong to its own frame.
        /// </summary>
        private bool ParseProcedure(Pcl.PdfTokenizer parser, byte[] buffer)
        {
            bool success = true;

            int length = 0;
            Pcl.PdfTokenType tokenType = Pcl.PdfTokenType.Null;

            int operatorIndex;
            string name;

            Instruction instruction = null;
            int start = -1, firstStart = -1, secondStart = -1;

            while(success)
            {
                // A negative length means the tokenizer has no more input.
                length = parser.NextToken(buffer, out tokenType);

                if (length < 0)
                {
                    // end of stream...
                    success = false;
                    // Leaves the loop with success false.
                    break;
                }

                switch(tokenType)
                {
                    case (Pcl.PdfTokenType.EndOfFile):
                        success = false;
                        break;
                    case (Pcl.PdfTokenType.Integer):
                    case (Pcl.PdfTokenType.Real):
                        // Numbers keep their value in the instruction itself; Execute pushes them
                        // unchanged.
                        double number = Pcl.PdfValueConverter.ParseNumber(buffer, 0, length);
                        instruction = new Instruction(InstructionType.Number, number);
                        instructions.Add(instruction);
                        break;
                    case (Pcl.PdfTokenType.ProcedureStart):
                        // opening '{'
                        start = instructions.Count;
                        // Reset for every brace group, so an earlier ifelse in the same procedure
                        // cannot make a later if look like it has two bodies.
                        secondStart = -1;
                        instructions.Add(new Instruction());
                        instructions.Add(new Instruction());
                        instructions.Add(new Instruction());
                        instructions.Add(new Instruction());

                        // The first body starts right after the placeholders. For "{ 2 } if"
                        // placed at index 5, slots 5 to 8 are reserved and the 2 lands at index 9.
                        firstStart = instructions.Count;

                        // The recursive call consumes the body up to and including its closing
                        // brace and appends a return instruction.
                        success = ParseProcedure(parser, buffer);

                        if (success)
                        {
                            // After the first body, the next token must be either a second '{' or
                            // the if/ifelse keyword.
                            length = parser.NextToken(buffer, out tokenType);

                            if (length < 0)
                            {
                                // end of stream...
                                success = false;
                                // This break leaves the switch; the while loop then ends because
                                // success is false.
                                break;
                            }

                            // A second brace group means the construct is an ifelse; its body
                            // starts at the current end of the list.
                            if(tokenType == Pcl.PdfTokenType.ProcedureStart)
                            {
                                // opening '{'
                                secondStart = instructions.Count;

                                success = ParseProcedure(parser, buffer);
                                if (success == false)
                                    break;

                                length = parser.NextToken(buffer, out tokenType);

                                if (length < 0)
                                {
                                    // end of stream...
                                    success = false;
                                    break;
                                }
                            }

                            // Only a keyword can close the construct. A number or anything else
                            // after the bodies fails the parse.
                            if (tokenType == Pcl.PdfTokenType.Keyword)
                            {
                                name = Pcl.PdfWinAnsiEncoding.Instance.Decode(buffer, 0, length);
                                if (name == "if")
                                {
                                    // "if" with two bodies is rejected.
                                    if (secondStart >= 0)
                                        success = false;
                                    else
                                    {
                                        // Continuing the "{ 2 } if" example at index 5: slot 5
                                        // becomes the if operator, slot 7 jumps to 9, and slot 8
                                        // jumps to 11, the index just past the body's return at
                                        // 10. Slot 6 stays None.
                                        instructions[start].Type = InstructionType.Operator;
                                        instructions[start].Value = Array.IndexOf<string>(operatorNames, "if");
                                        instructions[start + 2].Type = InstructionType.Jump;
                                        instructions[start + 2].Value = firstStart;
                                        instructions[start + 3].Type = InstructionType.Jump;
                                        instructions[start + 3].Value = instructions.Count;
                                    }
                                }
                                else if (name == "ifelse")
                                {
                                    // "ifelse" needs two bodies; with only one, the parse fails.
                                    if (secondStart < 0)
                                        success = false;
                                    else
                                    {
                                        instructions[start].Type = InstructionType.Operator;
                                        instructions[start].Value = Array.IndexOf<string>(operatorNames, "ifelse");
                                        // For ifelse, slot start+1 jumps to the second body, which
                                        // Execute runs when the condition is false.
                                        instructions[start + 1].Type = InstructionType.Jump;
                                        instructions[start + 1].Value = secondStart;
                                        instructions[start + 2].Type = InstructionType.Jump;
                                        instructions[start + 2].Value = firstStart;
                                        instructions[start + 3].Type = InstructionType.Jump;
                                        // Points past both bodies, which is where execution
                                        // resumes after either branch.
                                        instructions[start + 3].Value = instructions.Count;
                                    }
                                }
                                else
                                {
                                    // Any keyword other than if or ifelse after a brace group
                                    // fails the parse.
                                    success = false;
                                }
                            }
                            else
                            {
                                success = false;
                            }
                        }
                        break;
                    case (Pcl.PdfTokenType.ProcedureEnd):
                        // Every procedure ends in a return instruction, which ends the Execute
                        // call running that body.
                        instruction = new Instruction();
                        instruction.Type = (InstructionType.Operator);
                        instruction.Value = (Array.IndexOf<string>(operatorNames, "return"));
                        instructions.Add(instruction);
                        return true;

                    case (Pcl.PdfTokenType.Keyword):
                        name = Pcl.PdfWinAnsiEncoding.Instance.Decode(buffer, 0, length);

                        // Unknown names give -1. Parsing then stops, but the instructions already
                        // added are kept.
                        operatorIndex = Array.IndexOf<string>(operatorNames, name);

                        if (operatorIndex < 0)
                            success = false;
                        else
                        {
                            instruction = new Instruction(InstructionType.Operator, operatorIndex);
                            instructions.Add(instruction);
                        }
                        break;
                    default:
                        // Token kinds other than numbers, braces and keywords stop the parse.
                        success = false;
                        break;
                }
            }

            return success;
        }

        /// <summary>
        /// Runs instructions from start until a return operator or the end of the list. Number
        /// instructions push their value. Instructions of type None or Jump have no case and are
        /// skipped. The if and ifelse operators recurse into a body, then move index past it.
        /// </summary>
        private void Execute(OperandStack stack, int start)
        {
            int integer1, integer2;
            double number1, number2;
            bool boolean1, boolean2;

            integer1 = integer2 = 0;
            number1 = number2 = 0;
            boolean1 = boolean2 = true;

            for (int index = start; index < instructions.Count; index++)
            {
                string name;
                switch (instructions[index].Type)
                {
                    case (InstructionType.Number):
                        stack.PushNumber(instructions[index].Value);
                        break;
                    case (InstructionType.Operator):
                        // Value holds the operatorNames position as a double, so the cast recovers
                        // the index.
                        name = operatorNames[(int)instructions[index].Value];
                        switch (name)
                        {
                            case ("abs"):
                                stack.PushNumber(Math.Abs(stack.PopNumber()));
                                break;
                            case ("add"):
                                number1 = stack.PopNumber();
                                number2 = stack.PopNumber();
                                stack.PushNumber(number1 + number2);
                                break;
                            case ("and"):
                                // Picks logical or bitwise mode only from the kind of the top
                                // item. With 6 and 3 on the stack, the result is 6 & 3 = 2. With
                                // true and false, it is false.
                                if (stack.IsBooleanOnTop)
                                {
                                    boolean1 = stack.PopBoolean();
                                    boolean2 = stack.PopBoolean();

                                    stack.PushBoolean(boolean1 && boolean2);
                                }
                                else
                                {
                                    integer1 = (int)stack.PopNumber();
                                    integer2 = (int)stack.PopNumber();

                                    stack.PushNumber(integer1 & integer2);
                                }
                                break;
                            case ("atan"):
                                // Pops the denominator first, then the numerator, and returns
                                // degrees in [0, 360). For example, 1 -1 atan gives 135, and -1 1
                                // atan gives -45 + 360 = 315.
                                number2 = stack.PopNumber();
                                number1 = stack.PopNumber();
                                number1 = Math.Atan2(number1, number2) * 180 / Math.PI;

                                if (number1 < 0)
                                    number1 += 360;

                                stack.PushNumber(number1);
                                break;
                            case ("bitshift"):
                                integer2 = (int)stack.PopNumber();
                                integer1 = (int)stack.PopNumber();

                                // A positive count shifts left. A negative count shifts right on
                                // the unsigned value, so zeros come in from the left: -8 -1
                                // bitshift gives 2147483644, not -4.
                                if (integer2 > 0)
                                    stack.PushNumber(integer1 << integer2);
                                else if (integer2 < 0)
                                    stack.PushNumber((uint)integer1 >> (-integer2));
                                else
                                    stack.PushNumber(integer1);
                                break;
                            case ("ceiling"):
                                number1 = stack.PopNumber();
                                stack.PushNumber(Math.Ceiling(number1));
                                break;
                            case ("copy"):
                                stack.Copy();
                                break;
                            case ("cos"):
                                number1 = stack.PopNumber();
                                // The operand is in degrees, so 90 cos gives about 6.1e-17 rather
                                // than exactly 0.
                                stack.PushNumber(Math.Cos(number1 * Math.PI / 180));
                                break;
                            case ("cvi"):
                                // The int cast drops the fraction toward zero: 2.7 gives 2 and
                                // -2.7 gives -2.
                                stack.PushNumber((int)stack.PopNumber());
                                break;
                            case ("cvr"):
                                // Values are already stored as doubles, so cvr only pops and
                                // pushes the same number back.
                                stack.PushNumber(stack.PopNumber());
                                break;
                            case ("div"):
                                number2 = stack.PopNumber();
                                number1 = stack.PopNumber();
                                // Floating-point division. A zero divisor gives infinity or NaN
                                // rather than an exception.
                                stack.PushNumber(number1 / number2);
                                break;
                            case ("dup"):
                                stack.Duplicate();
                                break;
                            case ("eq"):
                                // Compares as numbers, and booleans are stored as 1 or 0, so true
                                // 1 eq yields true.
                                number2 = stack.PopNumber();
                                number1 = stack.PopNumber();
                                stack.PushBoolean(number1 == number2);
                                break;
                            case ("exch"):
                                stack.Exchange();
                                break;
                            case ("exp"):
                                number2 = stack.PopNumber();
                                number1 = stack.PopNumber();
                                stack.PushNumber(Math.Pow(number1, number2));
                                break;
                            case ("false"):
                                stack.PushBoolean(false);
                                break;
                            case ("floor"):
                                number1 = stack.PopNumber();
                                stack.PushNumber(Math.Floor(number1));
                                break;
                            case ("ge"):
                                number2 = stack.PopNumber();
                                number1 = stack.PopNumber();
                                stack.PushBoolean(number1 >= number2);
                                break;
                            case ("gt"):
                                number2 = stack.PopNumber();
                                number1 = stack.PopNumber();
                                stack.PushBoolean(number1 > number2);
                                break;
                            case ("idiv"):
                                integer2 = (int)stack.PopNumber();
                                integer1 = (int)stack.PopNumber();
                                // Both operands are truncated to int first, so 7.9 2 idiv gives 3.
                                // A zero divisor throws DivideByZeroException.
                                stack.PushNumber(integer1 / integer2);
                                break;
                            case ("index"):
                                // OperandStack.Index pops the position itself.
                                stack.Index();
                                break;
                            case ("le"):
                                number2 = stack.PopNumber();
                                number1 = stack.PopNumber();
                                stack.PushBoolean(number1 <= number2);
                                break;
                            case ("ln"):
                                number1 = stack.PopNumber();
                                stack.PushNumber(Math.Log(number1));
                                break;
                            case ("log"):
                                number1 = stack.PopNumber();
                                stack.PushNumber(Math.Log10(number1));
                                break;
                            case ("lt"):
                                number2 = stack.PopNumber();
                                number1 = stack.PopNumber();
                                stack.PushBoolean(number1 < number2);
                                break;
                            case ("mod"):
                                integer2 = (int)stack.PopNumber();
                                integer1 = (int)stack.PopNumber();
                                // Uses C# remainder, which keeps the sign of the dividend: -7 3
                                // mod gives -1. A divisor of zero throws DivideByZeroException.
                                stack.PushNumber(integer1 % integer2);
                                break;
                            case ("mul"):
                                number2 = stack.PopNumber();
                                number1 = stack.PopNumber();
                                stack.PushNumber(number1 * number2);
                                break;
                            case ("ne"):
                                number2 = stack.PopNumber();
                                number1 = stack.PopNumber();
                                stack.PushBoolean(!(number1 == number2));
                                break;
                            case ("neg"):
                                number1 = stack.PopNumber();
                                stack.PushNumber(-number1);
                                break;
                            case ("not"):
                                if (stack.IsBooleanOnTop)
                                {
                                    boolean1 = stack.PopBoolean();

                                    stack.PushBoolean(!boolean1);
                                }
                                else
                                {
                                    integer1 = (int)stack.PopNumber();
                                    stack.PushNumber(~integer1);
                                }
                                break;
                            case ("or"):
                                if (stack.IsBooleanOnTop)
                                {
                                    boolean1 = stack.PopBoolean();
                                    boolean2 = stack.PopBoolean();

                                    stack.PushBoolean(boolean1 || boolean2);
                                }
                                else
                                {
                                    integer1 = (int)stack.PopNumber();
                                    integer2 = (int)stack.PopNumber();

                                    stack.PushNumber(integer1 | integer2);
                                }
                                break;
                            case ("pop"):
                                // Removes the top item of either kind; the popped value is
                                // discarded.
                                stack.PopNumber();
                                break;
                            case ("roll"):
                                // The shift count is on top and the item count below it, as in "3
                                // 1 roll".
                                integer2 = (int)stack.PopNumber();
                                integer1 = (int)stack.PopNumber();
                                stack.Roll(integer1, integer2);
                                break;
                            case ("round"):
                                number1 = stack.PopNumber();
                                // Math.Round with its default rounds halves to even, so 2.5 gives
                                // 2 and 3.5 gives 4.
                                stack.PushNumber(Math.Round(number1));
                                break;
                            case ("sin"):
                                number1 = stack.PopNumber();
                                stack.PushNumber(Math.Sin(number1 * Math.PI / 180));
                                break;
                            case ("sqrt"):
                                number1 = stack.PopNumber();
                                stack.PushNumber(Math.Sqrt(number1));
                                break;
                            case ("sub"):
                                number2 = stack.PopNumber();
                                number1 = stack.PopNumber();
                                stack.PushNumber(number1 - number2);
                                break;
                            case ("true"):
                                stack.PushBoolean(true);
                                break;
                            case ("truncate"):
                                number1 = stack.PopNumber();
                                // Implemented with an int cast, so the result moves toward zero:
                                // -2.7 gives -2.
                                stack.PushNumber((int)number1);
                                break;
                            case ("xor"):
                                if (stack.IsBooleanOnTop)
                                {
                                    boolean1 = stack.PopBoolean();
                                    boolean2 = stack.PopBoolean();

                                    stack.PushBoolean(boolean1 ^ boolean2);
                                }
                                else
                                {
                                    integer1 = (int)stack.PopNumber();
                                    integer2 = (int)stack.PopNumber();

                                    stack.PushNumber(integer1 ^ integer2);
                                }
                                break;
                            case ("if"):
                                // A non-boolean on top is read as true when it is above 0. After
                                // the optional body runs, index is set to one before the skip
                                // target so the loop's increment lands exactly on it.
                                boolean1 = stack.PopBoolean();
                                if (boolean1)
                                {
                                    Execute(stack, (int)instructions[index + 2].Value);
                                }
                                index = (int)instructions[index + 3].Value - 1;
                                break;
                            case ("ifelse"):
                                // A true condition runs the body at slot index+2 (the first brace
                                // group), and a false one runs slot index+1 (the second). Both
                                // paths then continue at the slot index+3 target.
                                boolean1 = stack.PopBoolean();
                                if (boolean1)
                                {
                                    Execute(stack, (int)instructions[index + 2].Value);
                                }
                                else
                                {
                                    Execute(stack, (int)instructions[index + 1].Value);
                                }
                                index = (int)instructions[index + 3].Value - 1;
                                break;
                            case ("return"):
                                // Ends only the current Execute call, which returns control to the
                                // if/ifelse that entered this body, or ends the whole program at
                                // top level.
                                return;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Value is read according to Type: a literal for Number, an operatorNames position for
        /// Operator, or an instruction index for Jump. The parameterless constructor leaves Type as
        /// None and Value as 0, as placeholder slots need.
        /// </summary>
        private class Instruction
        {
            private InstructionType type;
            private double value;

            internal Instruction()
            {
            }

            internal Instruction(InstructionType type, double value)
            {
                this.type = type;
                this.value = value;
            }

            internal InstructionType Type
            {
                get
                {
                    return type;
                }
                set
                {
                    type = value;
                }
            }

            internal double Value
            {
                get
                {
                    return value;
                }
                set
                {
                    this.value = value;
                }
            }

            /// <summary>
            /// Formats the instruction as "Type:Value", for example "Number:2" or "Jump:9".
            /// </summary>
            public virtual string Describe()
            {
                return string.Format("{0}:{1}", new object[]{type, value});
            }
        }

        /// <summary>
        /// Keeps values and their kinds in two parallel lists that are always pushed and removed
        /// together, so position i in one always matches position i in the other.
        /// </summary>
        private class OperandStack
        {
            private List<double> values;
            private List<byte> kinds;
            /// <summary>
            /// Mirrors the length of both lists; each push and pop changes it along with them.
            /// </summary>
            private int count;

            internal OperandStack()
            {
                values = new List<double>();
                kinds = new List<byte>();
                count = 0;
            }

            internal void PushNumber(double value)
            {
                this.values.Add(value);
                // Kind 1 marks a number; kind 0 marks a boolean stored as 1 or 0.
                this.kinds.Add(1);
                count++;
            }

            internal void PushBoolean(bool value)
            {
                this.values.Add(value ? 1 : 0);
                this.kinds.Add(0);
                count++;
            }

            internal double PopNumber()
            {
                // An empty stack yields 0 instead of failing, so a program that pops too much
                // keeps running with zeros.
                if (count <= 0)
                {
                    return 0;
                }

                double value = values[count - 1];

                values.RemoveAt(count - 1);
                kinds.RemoveAt(count - 1);
                count--;
                return value;
            }

            /// <summary>
            /// Copies both value and kind, so a duplicated boolean stays a boolean. Does nothing on
            /// an empty stack.
            /// </summary>
            internal void Duplicate()
            {
                if (count <= 0)
                {
                    return;
                }
                values.Add(values[count - 1]);
                kinds.Add(kinds[count - 1]);
                count++;
            }

            /// <summary>
            /// Swaps the top two items together with their kinds. With fewer than two items it does
            /// nothing.
            /// </summary>
            internal void Exchange()
            {
                if (count <= 1)
                {
                    return;
                }

                double top = values[count - 1];
                double below = values[count - 2];
                values[count - 1] = below;
                values[count - 2] = top;

                byte topKind = kinds[count - 1];
                byte belowKind = kinds[count - 2];
                kinds[count - 1] = belowKind;
                kinds[count - 2] = topKind;
            }

            /// <summary>
            /// Pops n and then copies the item n positions below the new top, so 0 index acts like
            /// dup. With a b c and 1 index, the result is a b c b. An out-of-range n only consumes
            /// the number.
            /// </summary>
            internal void Index()
            {
                int position = (int)PopNumber();

                if (position < 0 || position >= count)
                {
                    return;
                }

                values.Add(values[count - position - 1]);
                kinds.Add(kinds[count - position - 1]);
                count++;
            }

            /// <summary>
            /// Pops n and then appends copies of the top n items in order. With a b c and 2 copy,
            /// the result is a b c b c. The start index is computed before appending, so the new
            /// items do not shift it. A zero, negative or too-large n only consumes the number.
            /// </summary>
            internal void Copy()
            {
                int itemCount = (int)PopNumber();

                if (itemCount <= 0 || itemCount > count)
                {
                    return;
                }

                int first = values.Count - itemCount;
                int i;

                for(i = 0; i < itemCount; i++)
                {
                    values.Add(values[first + i]);
                    kinds.Add(kinds[first + i]);
                    count++;
                }
            }

            /// <summary>
            /// Returns true only for a stored value above 0, so a number like 0.5 counts as true
            /// and -1 as false. An empty stack gives false.
            /// </summary>
            internal bool PopBoolean()
            {
                if (count <= 0)
                {
                    return false;
                }

                double value = values[count - 1];

                values.RemoveAt(count - 1);
                kinds.RemoveAt(count - 1);
                count--;

                return (value > 0);
            }

            /// <summary>
            /// False on an empty stack, which sends and, or, xor and not down their integer path.
            /// </summary>
            internal bool IsBooleanOnTop
            {
                get
                {
                    if (count <= 0)
                    {
                        return false;
                    }

                    return (kinds[count - 1] == 0);
                }
            }

            /// <summary>
            /// Rotates the top itemCount items by shift places toward the top. With a b c, 3 1 roll
            /// gives c a b. Each step moves the top item to the bottom of the window and shifts the
            /// others up by one.
            /// </summary>
            internal void Roll(int itemCount, int shift)
            {
                // A count larger than the stack is cut down to the whole stack. A zero or negative
                // count does nothing.
                if (itemCount > this.values.Count)
                {
                    itemCount = this.values.Count;
                }

                if (itemCount <= 0)
                {
                    return;
                }

                if (shift >= 0)
                {
                    shift %= itemCount;
                }
                else
                {
                    // A negative shift becomes the equivalent positive one. For 3 items, a shift
                    // of -1 becomes 3 - 1 = 2, so a b c turns into b c a.
                    shift = -shift % itemCount;

                    if (shift != 0)
                    {
                        shift = itemCount - shift;
                    }
                }

                // The rotation takes shift times itemCount moves; the modulo above keeps shift
                // below itemCount.
                for(int step = 0; step < shift; step++)
                {
                    double top = this.values[count - 1];
                    byte topKind = this.kinds[count - 1];

                    for(int i = count - 1; i > count - itemCount; i--)
                    {
                        this.values[i] = this.values[i - 1];
                        this.kinds[i] = this.kinds[i - 1];
                    }

                    this.values[count - itemCount] = top;
                    this.kinds[count - itemCount] = topKind;
                }
            }
        }

        /// <summary>
        /// None marks placeholder slots left unfilled by the parser. None and Jump entries are
        /// ignored when Execute reaches them directly; Jump values are read only through the if and
        /// ifelse offsets.
        /// </summary>
        private enum InstructionType
        {
            None,
            Number,
            Operator,
            Jump
        }
    }
}
