/*
 * Builds one tree view row for a cash category, with a bordered image box and a label showing the
 * category name stacked as the item header. The constructor sizes the parts from the two font
 * sizes, assigns named styles, fills the image box from the given bitmap or else from the
 * category's colour, and finally adds the item to the given tree view.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using VisualApplicationFramework;
using Common.Model;

namespace SymeLor.Classes.CashControl
{
    public class TreeViewItemCategory : TreeViewItem
    {
        public CashCategoryModel CashCategoryModel { get; set; }
        public StackPanel StackPanel { get; set; }
        public Label Label { get; set; }
        public Image Image { get; set; }
        public Border ImageBorder { get; set; }

        /// <summary>
        /// Leaves the category and every visual part null.
        /// </summary>
        public TreeViewItemCategory()
            : base()
        { 
        }
        public TreeViewItemCategory(CashCategoryModel categoryModel, TreeView treeView, BitmapImage bitmap, int fontSizeLabel, int fontSizeImage)
            : base()
        {
            CashCategoryModel = categoryModel;

            // The chained assignment gives the item's Height and the panel's MaxHeight the same
            // value, for example 20 when fontSizeImage is 10.
            StackPanel = new StackPanel() { MinHeight = 0, VerticalAlignment = VerticalAlignment.Center, MaxHeight = this.Height = fontSizeImage*2 };
            Label = new Label() { VerticalContentAlignment = VerticalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            Image = new Image();
            ImageBorder = new Border() { Child = Image, Margin = new Thickness(5, 0, 0, 0) };
            // Same size as the row height, so the image box is square and fills the row.
            ImageBorder.Width = fontSizeImage * 2;
            ImageBorder.Height = fontSizeImage * 2;
            StackPanel.Children.Add(ImageBorder);
            StackPanel.Children.Add(Label);
            Header = StackPanel;

            this.Style = CiD.GetStyle(TreeViewItemDictionary.TreeViewItemClasic.ToString());
            this.Name = "_fieldKey";
            StackPanel.Style = CiD.GetStyle("StackPanelItemTreeCategory");
            Image.Style = CiD.GetStyle("ImageItemTreeCategory");
            Image.Margin = new Thickness(1);
            Label.Style = CiD.GetStyle("LabelItemTreeCategory");
            Label.Content = categoryModel.Name;
            Label.FontSize = fontSizeLabel;

            Brush background = null;
            // A bitmap wins over the colour, and the transparent background keeps the colour from
            // showing behind the image.
            if (bitmap != null)
            {
                background = Brushes.Transparent;
                Image.Source = bitmap;
            }
            else
            {
                // A colour string the converter cannot parse makes it throw, so the item is never
                // added to the tree.
                background = (Brush)new BrushConverter().ConvertFromString(categoryModel.Color);
            }

            if (background != null)
            {
                ImageBorder.Background = background;
            }

            // Comes last, so the tree only receives a fully built item.
            treeView.Items.Add(this);
        }
    }
}
