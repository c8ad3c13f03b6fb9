// Part of the phone stand-in: the page drawn as text, one line per visible element, indented by
// nesting. Buttons, image buttons and editors are numbered for the tap and type commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using MarcTron.Plugin.Controls;
using SelsaVik.Common;
using Syncfusion.SfPdfViewer.XForms;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    public class Screen
    {
        private static readonly Dictionary<ImageSource, string> CommonImages = typeof(GlobalImageSource)
            .GetFields(BindingFlags.Public | BindingFlags.Static)
            .Where(x => x.FieldType == typeof(ImageSource))
            .ToDictionary(x => (ImageSource)x.GetValue(null), x => x.Name);

        private static readonly (Color Color, string Name)[] ColorNames = typeof(Color)
            .GetFields(BindingFlags.Public | BindingFlags.Static)
            .Where(x => x.FieldType == typeof(Color))
            .Select(x => ((Color)x.GetValue(null), x.Name))
            .ToArray();

        private readonly StringBuilder _text = new StringBuilder();

        public Dictionary<int, VisualElement> Numbered { get; } = new Dictionary<int, VisualElement>();

        public string Text => _text.ToString();

        public Screen(Page page, IReadOnlyList<AlertArguments> alerts)
        {
            if (page == null)
            {
                return;
            }
            var header = $"[{page.GetType().Name}]";
            if (!string.IsNullOrEmpty(page.Title))
            {
                header += $" \"{page.Title}\"";
            }
            if (page.BackgroundImageSource != null)
            {
                header += $" background={Describe(page.BackgroundImageSource)}";
            }
            _text.AppendLine(header);
            foreach (var child in ((IElementController)page).LogicalChildren)
            {
                Draw(child, 1);
            }
            if (alerts.Count > 0)
            {
                var alert = alerts[0];
                _text.AppendLine($"== alert: {alert.Title}");
                foreach (var line in (alert.Message ?? "").Split('\n'))
                {
                    _text.AppendLine($"   {line.TrimEnd()}");
                }
                _text.AppendLine(alert.Accept != null ? $"   [yes] {alert.Accept}   [no] {alert.Cancel}" : $"   [no] {alert.Cancel}");
                if (alerts.Count > 1)
                {
                    _text.AppendLine($"   ({alerts.Count - 1} more alert(s) waiting)");
                }
            }
        }

        private void Draw(Element element, int depth)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return;
            }
            var indent = new string(' ', depth * 2);
            var parts = new List<string>();
            if (element is Button || element is ImageButton || element is Editor)
            {
                Numbered[Numbered.Count + 1] = (VisualElement)element;
                parts.Add($"#{Numbered.Count}");
            }
            parts.Add(element.GetType().Name);
            if (!string.IsNullOrEmpty(element.StyleId))
            {
                parts.Add(element.StyleId);
            }
            switch (element)
            {
                case Label label:
                    parts.Add($"\"{label.Text}\"");
                    break;
                case Button button:
                    parts.Add($"\"{button.Text}\"");
                    break;
                case ImageButton imageButton:
                    parts.Add(Describe(imageButton.Source));
                    if (imageButton.BorderColor != Color.Default)
                    {
                        parts.Add($"border={ColorName(imageButton.BorderColor)}");
                    }
                    break;
                case Image image:
                    parts.Add(Describe(image.Source));
                    break;
                case MediaElement player:
                    parts.Add($"source={player.Source?.ToString() ?? "none"} volume={player.Volume.ToString(CultureInfo.InvariantCulture)}{(player.IsLooping ? " looping" : "")}");
                    break;
                case SfPdfViewer viewer:
                    parts.Add($"pages={viewer.PageCount} zoom={viewer.ZoomPercentage.ToString(CultureInfo.InvariantCulture)}");
                    break;
                case MTAdView adView:
                    parts.Add($"ad={adView.AdsId}");
                    break;
            }
            if (element is VisualElement shown)
            {
                if (shown.Opacity < 1)
                {
                    parts.Add($"opacity={shown.Opacity.ToString("0.##", CultureInfo.InvariantCulture)}");
                }
                if (!shown.IsEnabled && (shown.Parent as VisualElement)?.IsEnabled != false)
                {
                    parts.Add("disabled");
                }
            }
            _text.AppendLine(indent + string.Join(" ", parts.Where(x => !string.IsNullOrEmpty(x))));
            if (element is Editor editor && !string.IsNullOrEmpty(editor.Text))
            {
                foreach (var line in editor.Text.Split('\n').Where(x => x.Trim().Length > 0))
                {
                    _text.AppendLine($"{indent}  | {line.TrimEnd()}");
                }
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Draw(child, depth + 1);
            }
        }

        private static string Describe(ImageSource source)
        {
            switch (source)
            {
                case null:
                    return null;
                case FileImageSource file:
                    return $"image={file.File}";
                default:
                    return CommonImages.TryGetValue(source, out var name) ? $"image={name}" : "image=resource";
            }
        }

        private static string ColorName(Color color)
        {
            return ColorNames.Where(x => x.Color == color).Select(x => x.Name).FirstOrDefault() ?? color.ToHex();
        }
    }
}
