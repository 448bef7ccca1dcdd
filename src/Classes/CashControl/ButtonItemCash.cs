/*
 * Builds the button that stands for one item in the cash item list. An optional picture is docked
 * on the left, and a two-row grid shows the description and code on the left with the price and
 * promotional price stacked on the right. The first constructor creates and places every control
 * and collapses the picture when images are not to be shown. The second constructor chains to the
 * first and then applies font sizes. ItemModel and the label contents are left for callers to
 * fill.
 */
using Common.Model;
using System.Windows;
using System.Windows.Controls;
using VisualApplicationFramework;

namespace SymeLor.Classes.CashControl;

public class ButtonItemCash : Button
{

    public ItemModel ItemModel { get; set; }
    public Border ImageBorder { get; set; }
    public Image Image { get; set; }
    public Label Description { get; set; }
    public Label Code { get; set; }
    public Label Price { get; set; }
    public Label PricePromo { get; set; }
    public DockPanel Panel { get; set; }
    public Grid InfoGrid { get;  set; }

    public ButtonItemCash(bool seeItemImage)
    {

        //init style
        this.Style = CiD.GetStyle(nameof(ButtonDictionary.ItemMainButton));
        this.Margin = new Thickness(0, 2, 0, 8);

        // With LastChildFill, the info grid, added after the image border, takes all the width the
        // image leaves.
        Panel = new DockPanel() { HorizontalAlignment = HorizontalAlignment.Stretch, LastChildFill = true };
        this.Content = Panel;

        Image = new Image();
        Image.Style = CiD.GetStyle(nameof(ImageDictionary.ItemImage));
        ImageBorder = new Border { Margin = new Thickness(0, 0, 5, 0) };
        ImageBorder.Child = Image;
        Panel.Children.Add(ImageBorder);
        DockPanel.SetDock(ImageBorder, Dock.Left);

        // Only the Image is collapsed; its border stays docked on the left.
        if (!seeItemImage)
        {
            Image.Visibility = Visibility.Collapsed;
        }

        InfoGrid = new Grid { Margin = new Thickness(0) };
        // Column 0 is the only star column, so description and code stretch while the price column
        // 5 sizes to its text. Columns 1 to 4 hold nothing here, so as auto columns they take no
        // width.
        InfoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        InfoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
        InfoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
        InfoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
        InfoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
        InfoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });

        InfoGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Auto) });
        InfoGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
        Panel.Children.Add(InfoGrid);

        // When the picture is hidden, the grid gets a 5-unit left margin instead.
        if (!seeItemImage)
        {
            InfoGrid.Margin = new Thickness(5, 0, 0, 0);
        }

        Description = new Label()
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            HorizontalContentAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Stretch,
            Margin = new Thickness(0, 0, 10, 0),
            Padding = new Thickness(0),
        };
        InfoGrid.Children.Add(Description);
        Grid.SetColumn(Description, 0);
        Grid.SetRow(Description, 0);

        Price = new Label()
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            HorizontalContentAlignment = HorizontalAlignment.Right,
            Margin = new Thickness(0, 0, 5, 0),
            Padding = new Thickness(0),
        };
        InfoGrid.Children.Add(Price);
        // Price and PricePromo share column 5, one per row, so the promotional price sits under
        // the normal price.
        Grid.SetColumn(Price, 5);
        Grid.SetRow(Price, 0);

        PricePromo = new Label()
        {
            HorizontalAlignment = HorizontalAlignment.Right,
            HorizontalContentAlignment = HorizontalAlignment.Right,
            Margin = new Thickness(0, 0, 5, 0),
            Padding = new Thickness(0),
        };
        InfoGrid.Children.Add(PricePromo);
        Grid.SetColumn(PricePromo, 5);
        Grid.SetRow(PricePromo, 1);

        Code = new Label()
        {
            HorizontalAlignment = HorizontalAlignment.Stretch,
            HorizontalContentAlignment = HorizontalAlignment.Left,
            Margin = new Thickness(0),
            Padding = new Thickness(0),
        };
        InfoGrid.Children.Add(Code);
        Grid.SetColumn(Code, 0);
        Grid.SetRow(Code, 1);

    }

    /// <summary>
    /// The price and promotional price use the same size, and the image height is set to twice that
    /// size. For example, a price font of 16 gives an image 32 high.
    /// </summary>
    public ButtonItemCash(int fontSizePrice, int fontSizeDescription, int fontSizeInfo, bool seeItemImage) : this(seeItemImage)
    {
        Price.FontSize = fontSizePrice;
        PricePromo.FontSize = fontSizePrice;
        Description.FontSize = fontSizeDescription;
        Code.FontSize = fontSizeInfo;

        if(Image != null)
        {
            Image.Height = fontSizePrice * 2;
        }
    }

}
