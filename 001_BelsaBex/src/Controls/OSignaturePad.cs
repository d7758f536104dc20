/*
 * Signature capture control in which a DrawingView fills a grid. After each finished stroke, the
 * whole drawing is rendered to an image, encoded as base64 and written to Signature, and
 * TotalPoints is recomputed from every line. Tapping the Cancel label resets Signature, the drawn
 * lines and DrawingPoints together. Signature and DrawingPoints bind two way, so each update
 * reaches the bound source.
 */
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using System.Collections.ObjectModel;
using Command = Microsoft.Maui.Controls.Command;
using Image = Microsoft.Maui.Controls.Image;

namespace BelsaBex.Controls
{
    public class OSignaturePad : ContentView
    {
        /// <summary>
        /// Holds the base64 text of the rendered drawing, or an empty string after Cancel.
        /// </summary>
        public static readonly BindableProperty SignatureProperty =
            BindableProperty.Create(
              "Signature",
              typeof(string),
              typeof(OSignaturePad),
                default(string),
                BindingMode.TwoWay);

        public static readonly BindableProperty PointsProperty =
           BindableProperty.Create(
                "DrawingPoints",
                typeof(ObservableCollection<PointF>),
                typeof(OSignaturePad),
                 default(ObservableCollection<PointF>),
                 BindingMode.TwoWay);


        DrawingView drawingView;
        public ObservableCollection<PointF> DrawingPoints
        {
            get { return (ObservableCollection<PointF>)GetValue(PointsProperty); }
            set { SetValue(PointsProperty, value); }
        }

        public string Signature
        {
            get { return (string)GetValue(SignatureProperty); }
            set { SetValue(SignatureProperty, value); }
        }

        /// <summary>
        /// Sum of point counts across all lines, rebuilt after every completed stroke; for example,
        /// strokes of 12 and 30 points give 42.
        /// </summary>
        public float TotalPoints;
        
        public OSignaturePad()
        {
            // Created here because the registered default is null, and the Cancel handler calls
            // Clear on this collection even before any stroke.
            DrawingPoints = new ObservableCollection<PointF>();
            InitializeDrawingView();
        }

        private void InitializeDrawingView()
        {
            Image imgCancelIcon = new Image();
            

            Label lblMarker = new Label()
            {
                Text = "►",
                TextColor = Colors.Black,
                Margin = new Thickness(0, 5),
            };

            BoxView boxView = new BoxView()
            {
                Color = Colors.Black,
                HeightRequest = 1,
                Margin = new Thickness(5, 0)
            };

            TapGestureRecognizer tapCancel = new TapGestureRecognizer();
            // Clears the visible strokes and both bound values in one tap, so Signature never
            // describes lines that are gone.
            tapCancel.Tapped += (s, e) => {
                Signature = "";
                drawingView?.Lines.Clear();
                DrawingPoints.Clear();
            };

            Label lblCancel = new Label()
            {
                Text = "Cancel",
                TextColor = Colors.Black,
                FontAttributes = FontAttributes.Bold
            };
            lblCancel.GestureRecognizers.Add(tapCancel);

            // Rows are 40, star, 20 and 30 high, and columns are 30, star and 60 wide; see the
            // placement below.
            Grid grid = new Grid
            { 
                RowDefinitions =
                {
                    new RowDefinition(new GridLength(40)),
                    new RowDefinition(GridLength.Star),
                    new RowDefinition(new GridLength(20)),
                    new RowDefinition(new GridLength(30)),
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition(new GridLength(30)),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(new GridLength(60)),
                },
                Margin = new Thickness(3, 0),
                BackgroundColor = Colors.Blue
            };

            

            drawingView = new DrawingView
            {
                
                BackgroundColor = Colors.White,
                Lines = new ObservableCollection<IDrawingLine>(),
                ShouldClearOnFinish = false,
                IsMultiLineModeEnabled = true,
                LineColor = Colors.Black,
                LineWidth = 3,
                Margin = new Thickness(3, 0),
                DrawingLineCompletedCommand = new Command<IDrawingLine>(async (line) =>
                {
                    if (drawingView is null)
                        return;
                    // Renders the current drawing at the view's present size, and execution
                    // continues after the image stream is ready.
                    var stream = await drawingView.GetImageStream(drawingView.Width, drawingView.Height);

                    // A missing stream becomes an empty one, giving zero bytes and so an empty
                    // Signature string.
                    stream ??= new MemoryStream();

                    byte[] bytes;
                    using (MemoryStream ms = new())
                    {
                        stream?.CopyTo(ms);
                        bytes = ms.ToArray();
                    }

                    string base64Sig = Convert.ToBase64String(bytes);
                    Signature = base64Sig;
                    TotalPoints = 0;
                    // Each pass replaces DrawingPoints with that line's point collection, so after
                    // the loop it refers to the last line's points while TotalPoints holds the
                    // sum.
                    foreach (var p in drawingView.Lines)
                    {
                        DrawingPoints = (ObservableCollection<PointF>)p.Points;
                        TotalPoints += DrawingPoints.Count;
                    }
                })
            };

            
                       
            // The drawing area spans all cells and is added first, so the Cancel label in the 60
            // by 40 top-right cell, the marker in the left column of the last two rows and the
            // line across the bottom row all draw above it.
            grid.Add(drawingView, 0, 0);
            grid.SetColumnSpan(drawingView, 3);
            grid.SetRowSpan(drawingView, 4);
            grid.Add(lblCancel, 2, 0);
            grid.Add(lblMarker, 0, 2);
            grid.Add(boxView, 0, 3);
            grid.SetColumnSpan(boxView, 3);
            grid.SetRowSpan(lblMarker, 2);

            Content = grid;
        }


    }
}
