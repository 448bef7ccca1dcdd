/*
 * Builds one line of a bill as a styled border holding a grid of two rows and six columns. A
 * quantity button sits on the left; description, code, unit and discount text sit in the middle;
 * the unit price, discounted price, a total button and a remove button sit on the right. The
 * constructor only creates and places the controls and fills in no values. Each label has a
 * ContentStringFormat, so callers set Content to the raw quantity, code or amount and the label
 * formats it. The remove icon is also stored as BtnRemove.Image, so code that resizes ButtonCust
 * controls can scale it.
 */
using Common.Helper;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VisualApplicationFramework;
using VisualApplicationFramework.Controls.CustomControl;

namespace SymeLor.Classes.CashControl;

public class BillRow : Border
{

    public Grid Grid { get; set; }

    public Button BtnQuantity { get; set; }
    public Label LblQuantity { get; set; }

    public Label LblItemCode { get; set; }
    public Label LblItemDescription { get; set; }
    public Label LblItemUM { get; set; }
    public Label LblItemPrice { get;set; }
    public Label LblItemPriceDiscount { get; set; }
    public Label LblItemPriceDiscountPerc { get; set; }

    public Label LblTotal { get; set; }

    public ButtonCust BtnRemove { get; set; }
    public Button BtnTotal { get; set; }

    /// <summary>
    /// The fs arguments are font sizes for the quantity, description, code, unit and percentage
    /// text, price and total. discountLabel becomes the format string of the discount percentage
    /// label, so it must be a composite format that uses {0}.
    /// </summary>
    public BillRow( int fsQuantity, int fsDescription, int fsInfo, int fsPrice, int fsTot, string discountLabel)
    {

        this.Style = CiD.GetStyle(nameof(BorderDictionary.BorderRow));

        Grid = new Grid
        {
            Style = CiD.GetStyle(nameof(GridDictionary.Grid))
        };
        this.Child = Grid;
        // The two rows have equal height. The first row holds the description and price; the
        // second holds the code, unit, discount percentage and discounted price.
        Grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
        Grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
        // Columns: 0 is the quantity, 1 and 2 are text, 3 is prices, 4 is the total and 5 is the
        // remove button. Only column 2 is star-sized, so it takes whatever width the auto-sized
        // columns leave.
        Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Auto) });
        Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
        Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
        Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
        Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Auto) });
        Grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Auto) });



        BtnQuantity = new Button
        {
            Style = CiD.GetStyle(nameof(ButtonDictionary.ButtonItemLabel)),
            Margin = new Thickness(5, 0, 5, 0)
        };
        // {0,-5} left-aligns the quantity in a five-character field before the x. For example, 3
        // shows as "3     x", so quantities of up to five characters keep the x in one place.
        LblQuantity = new Label
        {
            Background = Brushes.Transparent,
            ContentStringFormat = "{0,-5} x",
            FontSize = fsQuantity,
            VerticalAlignment = VerticalAlignment.Stretch,
            VerticalContentAlignment = VerticalAlignment.Center
        };
        BtnQuantity.Content = LblQuantity;
        Grid.Children.Add(BtnQuantity);
        Grid.SetRow(BtnQuantity, 0);
        Grid.SetColumn(BtnQuantity, 0);
        // Spanning both rows makes the quantity button as tall as the whole bill line.
        Grid.SetRowSpan(BtnQuantity, 2);

        // The negative top and bottom margins on this and the other text labels pull the two rows
        // together so the line stays compact.
        LblItemDescription = new Label
        {
            Background = Brushes.Transparent,
            FontSize = fsDescription,
            Margin = new Thickness(0, -5, 5, -5)
        };
        Grid.Children.Add(LblItemDescription);
        Grid.SetRow(LblItemDescription, 0);
        Grid.SetColumn(LblItemDescription, 1);
        // Spanning columns 1 and 2 also gives the description the star-sized column, so long names
        // can use the free width in row 0.
        Grid.SetColumnSpan(LblItemDescription, 2);

        LblItemCode = new Label
        {
            Background = Brushes.Transparent,
            FontSize = fsInfo,
            ContentStringFormat = "Cod: {0}",
            Margin = new Thickness(0, -5, 5, -5)
        };
        Grid.Children.Add(LblItemCode);
        Grid.SetRow(LblItemCode, 1);
        Grid.SetColumn(LblItemCode, 1);

        LblItemUM = new Label
        {
            Background = Brushes.Transparent,
            FontSize = fsInfo,
            Margin = new Thickness(0, -5, 5, -5),
            ContentStringFormat = "({0})",
        };
        Grid.Children.Add(LblItemUM);
        Grid.SetRow(LblItemUM, 1);
        Grid.SetColumn(LblItemUM, 2);

        // {0:0.00} always shows two decimals, so 12.5 appears as "12.50 €".
        LblItemPrice = new Label
        {
            Background = Brushes.Transparent,
            FontSize = fsPrice,
            ContentStringFormat = "{0:0.00} €",
            Margin = new Thickness(0, -5, 10, -5),
            VerticalAlignment = VerticalAlignment.Stretch,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Right,
            HorizontalAlignment = HorizontalAlignment.Stretch
        };
        Grid.Children.Add(LblItemPrice);
        Grid.SetRow(LblItemPrice, 0);
        Grid.SetColumn(LblItemPrice, 3);

        LblItemPriceDiscount = new Label
        {
            Background = Brushes.Transparent,
            Foreground = Brushes.Red,
            FontSize = fsPrice,
            ContentStringFormat = "{0:0.00} €",
            Margin = new Thickness(0, -5, 10, -5),
            VerticalAlignment = VerticalAlignment.Stretch,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Right,
            HorizontalAlignment = HorizontalAlignment.Stretch
        };
        Grid.Children.Add(LblItemPriceDiscount);
        Grid.SetRow(LblItemPriceDiscount, 1);
        Grid.SetColumn(LblItemPriceDiscount, 3);

        // The percentage label uses the caller's discountLabel format and sits right-aligned in
        // row 1, column 2. It shares the red foreground of the discounted price beside it.
        LblItemPriceDiscountPerc = new Label
        {
            Background = Brushes.Transparent,
            Foreground = Brushes.Red,
            FontSize = fsInfo,
            ContentStringFormat = discountLabel,
            Margin = new Thickness(0, -5, 10, -5),
            VerticalAlignment = VerticalAlignment.Stretch,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Right,
            HorizontalAlignment = HorizontalAlignment.Stretch
        };
        Grid.Children.Add(LblItemPriceDiscountPerc);
        Grid.SetRow(LblItemPriceDiscountPerc, 1);
        Grid.SetColumn(LblItemPriceDiscountPerc, 2);


        BtnTotal = new Button
        {
            Style = CiD.GetStyle(nameof(ButtonDictionary.ButtonItemLabel)),
            Margin = new Thickness(5, 0, 5, 0)
        };
        LblTotal = new Label
        {
            Background = Brushes.Transparent,
            FontSize = fsTot,
            ContentStringFormat = "{0:0.00} €",
            Margin = new Thickness(0, -5, 5, -5),
            VerticalAlignment = VerticalAlignment.Stretch,
            VerticalContentAlignment = VerticalAlignment.Center,
            HorizontalContentAlignment = HorizontalAlignment.Right,
            HorizontalAlignment = HorizontalAlignment.Stretch
        };
        BtnTotal.Content = LblTotal;
        Grid.Children.Add(BtnTotal);
        Grid.SetRow(BtnTotal, 0);
        Grid.SetColumn(BtnTotal, 4);
        Grid.SetRowSpan(BtnTotal, 2);

        // The delete icon's height equals the total font size, so the icon scales with the size
        // the caller chose for the total.
        var img = new Image
        {
            Source = ImageHelper.ToBitmapImage(CynerenLabels._Labels.Labels.Delete_Img),
            VerticalAlignment = VerticalAlignment.Center,
            Height = fsTot,
        };

        // Content and Image are the same Image instance. ResizedView resizes a ButtonCust's Image,
        // so that resize reaches the icon actually shown in the button.
        BtnRemove = new ButtonCust
        {
            Background = Brushes.Transparent,
            Content = img,
            Image = img,

            VerticalContentAlignment = VerticalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Stretch,
            BorderBrush = Brushes.Transparent,
            BorderThickness = new Thickness(0),
            Margin = new Thickness(2),
        };
        Grid.Children.Add(BtnRemove);
        Grid.SetRow(BtnRemove, 0);
        Grid.SetColumn(BtnRemove, 5);
        Grid.SetRowSpan(BtnRemove, 2);
    }
}
