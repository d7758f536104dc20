// Stands in for what the person holding the phone sees and answers outside the app's pages: Android's dialogs (alerts,
// action sheets, prompts), the system pickers (MediaPicker) and the apps the platform services hand work to (viewer,
// mail, share sheet, browser). The services print here what they were asked; questions wait for the host (the Device
// program) to answer them from the user's next line.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AndroidStandIn
{
    public static class Phone
    {
        static readonly object gate = new object();
        static readonly List<PhoneQuestion> pending = new List<PhoneQuestion>();

        /// <summary>Where the services' messages go (the Device program's screen).</summary>
        public static Action<string> Print { get; set; } = Console.WriteLine;

        /// <summary>Raised (on the asking thread) when a question is asked.</summary>
        public static event Action QuestionAsked;

        /// <summary>The oldest question still waiting for its answer, or null.</summary>
        public static PhoneQuestion NextQuestion
        {
            get
            {
                lock (gate)
                    return pending.Count > 0 ? pending[0] : null;
            }
        }

        public static void Say(string line) => Print?.Invoke(line);

        /// <summary>Asks the user; the task ends when the host answers.</summary>
        public static Task<string> Ask(PhoneQuestion question)
        {
            lock (gate)
                pending.Add(question);
            QuestionAsked?.Invoke();
            return question.Task;
        }

        internal static void Answered(PhoneQuestion question)
        {
            lock (gate)
                pending.Remove(question);
        }
    }

    public enum PhoneQuestionKind
    {
        /// <summary>Answered by one of <see cref="PhoneQuestion.Choices"/>.</summary>
        Choice,
        /// <summary>Answered by a line of text, or cancelled (null).</summary>
        Text,
    }

    public sealed class PhoneQuestion
    {
        readonly TaskCompletionSource<string> answer = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);

        public PhoneQuestion(string kind, string title, string message, IReadOnlyList<string> choices)
        {
            Kind = PhoneQuestionKind.Choice;
            What = kind;
            Title = title;
            Message = message;
            Choices = choices ?? Array.Empty<string>();
        }

        public PhoneQuestion(string kind, string title, string message, string placeholder = null, string initialValue = null)
        {
            Kind = PhoneQuestionKind.Text;
            What = kind;
            Title = title;
            Message = message;
            Placeholder = placeholder;
            InitialValue = initialValue;
            Choices = Array.Empty<string>();
        }

        public PhoneQuestionKind Kind { get; }

        /// <summary>What asks: "Alert", "Action sheet", "Prompt", "MediaPicker"…</summary>
        public string What { get; }

        public string Title { get; }

        public string Message { get; }

        public IReadOnlyList<string> Choices { get; }

        public string Placeholder { get; }

        public string InitialValue { get; }

        /// <summary>The index of the chosen choice once answered (-1 for none).</summary>
        public int ChosenIndex { get; private set; } = -1;

        public Task<string> Task => answer.Task;

        public void Choose(int index)
        {
            ChosenIndex = index;
            Finish(index >= 0 && index < Choices.Count ? Choices[index] : null);
        }

        public void AnswerText(string text) => Finish(text);

        void Finish(string value)
        {
            Phone.Answered(this);
            answer.TrySetResult(value);
        }
    }
}
