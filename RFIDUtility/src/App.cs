using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RFID.Utility
{
    /// <summary>
    /// The program: shows MainWindow, and holds the text-box styles the validation handlers of
    /// MainWindow look up by key.
    /// </summary>
    public class App : Application
    {
        /// <summary>
        /// Starts the program with MainWindow; the program ends when the window closes.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            var app = new App();
            app.Run(new MainWindow());
        }

        /// <summary>
        /// Puts the text-box styles into the resources before any window looks them up.
        /// </summary>
        public App()
        {
            this.Resources.Add("TextBoxDefaultStyle", TextBoxStyle(Brushes.Gray, false));
            // The antenna run-time, loop and delay boxes (MainWindow.ValidationAndConnect, TextBoxLostFocusValidation).
            this.Resources.Add("TextBoxDefaultDStyle", TextBoxStyle(Brushes.Gray, false));
            this.Resources.Add("TextBoxNormalStyle", TextBoxStyle(Brushes.Gray, false));
            this.Resources.Add("TextBoxFocusStyle", TextBoxStyle(Brushes.DodgerBlue, false));
            this.Resources.Add("TextBoxErrorStyle", TextBoxStyle(Brushes.Red, true));
        }

        /// <summary>
        /// A text box with a border of the given colour; its template has the part "ErrorImage"
        /// (shown by the error style only) beside the text.
        /// </summary>
        /// <param name="border">border colour</param>
        /// <param name="isError">true shows the error image</param>
        private static Style TextBoxStyle(Brush border, bool isError)
        {
            var errorImage = new FrameworkElementFactory(typeof(Image), "ErrorImage");
            errorImage.SetValue(Image.SourceProperty, ErrorIcon);
            errorImage.SetValue(FrameworkElement.WidthProperty, 12.0);
            errorImage.SetValue(FrameworkElement.HeightProperty, 12.0);
            errorImage.SetValue(FrameworkElement.MarginProperty, new Thickness(2, 0, 2, 0));
            errorImage.SetValue(UIElement.VisibilityProperty, isError ? Visibility.Visible : Visibility.Collapsed);
            errorImage.SetValue(DockPanel.DockProperty, Dock.Right);

            // PART_ContentHost is where TextBox puts its text.
            var contentHost = new FrameworkElementFactory(typeof(ScrollViewer), "PART_ContentHost");

            var panel = new FrameworkElementFactory(typeof(DockPanel));
            panel.AppendChild(errorImage);
            panel.AppendChild(contentHost);

            var frame = new FrameworkElementFactory(typeof(Border));
            frame.SetValue(Border.BorderBrushProperty, border);
            frame.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            frame.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(Control.BackgroundProperty));
            frame.AppendChild(panel);

            var style = new Style(typeof(TextBox));
            style.Setters.Add(new Setter(Control.TemplateProperty, new ControlTemplate(typeof(TextBox)) { VisualTree = frame }));
            return style;
        }

        /// <summary>
        /// A red disc with a white "!".
        /// </summary>
        private static readonly ImageSource ErrorIcon = CreateErrorIcon();

        private static ImageSource CreateErrorIcon()
        {
            var drawing = new DrawingGroup();
            drawing.Children.Add(new GeometryDrawing(Brushes.Red, null, new EllipseGeometry(new Point(6, 6), 6, 6)));
            drawing.Children.Add(new GeometryDrawing(Brushes.White, null, Geometry.Parse("M5,2 L7,2 L6.6,7.5 L5.4,7.5 Z M5,8.5 L7,8.5 L7,10 L5,10 Z")));
            var image = new DrawingImage(drawing);
            image.Freeze();
            return image;
        }
    }
}
