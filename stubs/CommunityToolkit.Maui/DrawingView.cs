// Stands in for the drawing view of the CommunityToolkit.Maui package (not served here), which Controls/OSignaturePad.cs
// uses as a signature canvas: its lines, the six properties it sets, the completed-line command and GetImageStream,
// which renders the lines to PNG through SkiaSharp, cropped to what was drawn and scaled to fit the size asked for.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SkiaSharp;

namespace CommunityToolkit.Maui.Core
{
    public interface IDrawingLine
    {
        ObservableCollection<PointF> Points { get; set; }

        Color LineColor { get; set; }

        float LineWidth { get; set; }
    }
}

namespace CommunityToolkit.Maui.Views
{
    public class DrawingLine : IDrawingLine
    {
        public ObservableCollection<PointF> Points { get; set; } = new ObservableCollection<PointF>();

        public Color LineColor { get; set; } = Colors.Black;

        public float LineWidth { get; set; } = 5;
    }

    public class DrawingView : View
    {
        public static readonly BindableProperty LinesProperty = BindableProperty.Create(nameof(Lines), typeof(ObservableCollection<IDrawingLine>),
            typeof(DrawingView), defaultValueCreator: _ => new ObservableCollection<IDrawingLine>());

        public static readonly BindableProperty ShouldClearOnFinishProperty = BindableProperty.Create(nameof(ShouldClearOnFinish), typeof(bool), typeof(DrawingView), false);

        public static readonly BindableProperty IsMultiLineModeEnabledProperty = BindableProperty.Create(nameof(IsMultiLineModeEnabled), typeof(bool), typeof(DrawingView), false);

        public static readonly BindableProperty LineColorProperty = BindableProperty.Create(nameof(LineColor), typeof(Color), typeof(DrawingView), Colors.Black);

        public static readonly BindableProperty LineWidthProperty = BindableProperty.Create(nameof(LineWidth), typeof(float), typeof(DrawingView), 5f);

        public static readonly BindableProperty DrawingLineCompletedCommandProperty = BindableProperty.Create(nameof(DrawingLineCompletedCommand), typeof(ICommand), typeof(DrawingView));

        public ObservableCollection<IDrawingLine> Lines
        {
            get => (ObservableCollection<IDrawingLine>)GetValue(LinesProperty);
            set => SetValue(LinesProperty, value);
        }

        public bool ShouldClearOnFinish
        {
            get => (bool)GetValue(ShouldClearOnFinishProperty);
            set => SetValue(ShouldClearOnFinishProperty, value);
        }

        public bool IsMultiLineModeEnabled
        {
            get => (bool)GetValue(IsMultiLineModeEnabledProperty);
            set => SetValue(IsMultiLineModeEnabledProperty, value);
        }

        public Color LineColor
        {
            get => (Color)GetValue(LineColorProperty);
            set => SetValue(LineColorProperty, value);
        }

        public float LineWidth
        {
            get => (float)GetValue(LineWidthProperty);
            set => SetValue(LineWidthProperty, value);
        }

        public ICommand DrawingLineCompletedCommand
        {
            get => (ICommand)GetValue(DrawingLineCompletedCommandProperty);
            set => SetValue(DrawingLineCompletedCommandProperty, value);
        }

        /// <summary>
        /// A stroke has ended (the platform view calls this when the finger lifts): the line joins Lines, replacing the
        /// others unless multi-line mode is on, the completed-line command runs, and Lines empties when asked to.
        /// </summary>
        public void OnDrawingLineCompleted(IDrawingLine lastDrawingLine)
        {
            if (!IsMultiLineModeEnabled)
                Lines.Clear();
            if (!Lines.Contains(lastDrawingLine))
                Lines.Add(lastDrawingLine);
            // The command is all this stub runs when a stroke ends; the toolkit's DrawingView also
            // raises its DrawingLineCompleted event at this point, so code that listens to the
            // event gets nothing here.
            if (DrawingLineCompletedCommand?.CanExecute(lastDrawingLine) == true)
                DrawingLineCompletedCommand.Execute(lastDrawingLine);
            if (ShouldClearOnFinish)
                Lines.Clear();
        }

        /// <summary>
        /// The lines as a PNG of the given size (at most; the drawing keeps its proportions), on the view's background
        /// colour. A size that is not positive means the drawing's own size. With nothing drawn the stream is empty.
        /// </summary>
        public ValueTask<Stream> GetImageStream(double imageSizeWidth, double imageSizeHeight, CancellationToken token = default)
        {
            var lines = Lines?.Where(l => l.Points != null && l.Points.Count > 0).ToList();
            if (lines == null || lines.Count == 0)
                return ValueTask.FromResult(Stream.Null);

            var pad = lines.Max(l => l.LineWidth) / 2f;
            var points = lines.SelectMany(l => l.Points).ToList();
            float minX = points.Min(p => p.X) - pad, minY = points.Min(p => p.Y) - pad;
            float drawnWidth = points.Max(p => p.X) + pad - minX, drawnHeight = points.Max(p => p.Y) + pad - minY;

            int width = imageSizeWidth > 0 ? (int)Math.Ceiling(imageSizeWidth) : (int)Math.Ceiling(drawnWidth);
            int height = imageSizeHeight > 0 ? (int)Math.Ceiling(imageSizeHeight) : (int)Math.Ceiling(drawnHeight);
            var scale = Math.Min(width / drawnWidth, height / drawnHeight);
            token.ThrowIfCancellationRequested();

            using var surface = SKSurface.Create(new SKImageInfo(Math.Max(width, 1), Math.Max(height, 1)));
            var canvas = surface.Canvas;
            canvas.Clear(ToSK(BackgroundColor) ?? SKColors.Transparent);
            canvas.Scale(scale);
            canvas.Translate(-minX, -minY);
            foreach (var line in lines)
            {
                using var paint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = ToSK(line.LineColor) ?? SKColors.Black,
                    StrokeWidth = line.LineWidth,
                    StrokeCap = SKStrokeCap.Round,
                    StrokeJoin = SKStrokeJoin.Round,
                    IsAntialias = true,
                };
                if (line.Points.Count == 1)
                {
                    canvas.DrawPoint(line.Points[0].X, line.Points[0].Y, paint);
                    continue;
                }
                using var builder = new SKPathBuilder();
                builder.MoveTo(line.Points[0].X, line.Points[0].Y);
                foreach (var p in line.Points.Skip(1))
                    builder.LineTo(p.X, p.Y);
                using var path = builder.Detach();
                canvas.DrawPath(path, paint);
            }

            using var image = surface.Snapshot();
            using var data = image.Encode(SKEncodedImageFormat.Png, 100);
            var stream = new MemoryStream();
            data.SaveTo(stream);
            stream.Position = 0;
            return ValueTask.FromResult<Stream>(stream);
        }

        static SKColor? ToSK(Color c) => c == null ? null
            : new SKColor((byte)Math.Round(c.Red * 255), (byte)Math.Round(c.Green * 255), (byte)Math.Round(c.Blue * 255), (byte)Math.Round(c.Alpha * 255));
    }
}
