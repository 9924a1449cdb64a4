/*
 * The main program's start: creates the WPF application, registers the string resources for
 * binding under the key that CultureResources looks up, discovers the UI languages, takes the
 * logger and the automation controller and runs one window that lists the log rows.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using App.Ui;
using BrokenBot.Cultures;

namespace App
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Application application = new Application();
            CultureResources cultures = new CultureResources();
            application.Resources.Add(StringTable2.ReadString(52072),
                new ObjectDataProvider { ObjectInstance = cultures, MethodName = "GetResourceInstance" });
            Logger logger = Logger.GetInstance();
            BotController.GetInstance();
            ListBox rows = new ListBox { ItemsSource = logger.GetLogItems(), ItemTemplate = CreateRowTemplate() };
            application.Run(new Window { Title = "BrokenBot", Content = rows });
        }

        /// <summary>
        /// One row: the tag icon, the time, then the message pieces with their inline icons.
        /// </summary>
        private static DataTemplate CreateRowTemplate()
        {
            FrameworkElementFactory row = new FrameworkElementFactory(typeof(StackPanel));
            row.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            AddPart(row, typeof(Image), Image.SourceProperty, "Logimg");
            AddPart(row, typeof(TextBlock), TextBlock.TextProperty, "Logtime");
            for (int i = 1; i <= 11; i++)
            {
                AddPart(row, typeof(TextBlock), TextBlock.TextProperty, "Message" + i);
                if (i <= 10)
                    AddPart(row, typeof(Image), Image.SourceProperty, "Image" + i);
            }
            return new DataTemplate { VisualTree = row };
        }

        private static void AddPart(FrameworkElementFactory row, Type type, DependencyProperty property, string path)
        {
            FrameworkElementFactory part = new FrameworkElementFactory(type);
            part.SetBinding(property, new Binding(path));
            row.AppendChild(part);
        }
    }
}
