/*
 * Keeps a static registry of on-screen elements, each filed under one of six size tiers, and
 * rescales them when the window height crosses a breakpoint. UpdateFont records the window size
 * and has setFont pick the tier values from the height. When the height band has changed,
 * UpdateFont walks every list and pushes each tier's value into its elements through
 * updateElementFont. Elements are registered with AddElementFont, optionally sized at once, and
 * removed with RemoveElementFont; ReInit empties the lists and resets every size. UpdatePopUp
 * sizes a PopUp and its parts directly without registering them.
 */
using StandardHelper.Enum;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using VisualApplicationFramework.Controls.CustomControl;

namespace SymeLor.Classes
{
    public static class ResizedView
    {

        /// <summary>
        /// These hold the current point size for each tier and are set by setFont. They are all 0
        /// until the first UpdateFont.
        /// </summary>
        public static int FontXXL;
        public static int FontXL;
        public static int FontL;
        public static int FontM;
        public static int FontS;
        public static int FontXS;
        /// <summary>
        /// Holds the index of the height band last applied: 0, 1 or 2, as chosen in setFont.
        /// </summary>
        public static int FontsSize;
        /// <summary>
        /// True while the registered elements still need the current sizes.
        /// </summary>
        public static bool FontChanged;

        public static List<object> ElementXXL;
        public static List<object> ElementXL;
        public static List<object> ElementL;
        public static List<object> ElementM;
        public static List<object> ElementS;
        public static List<object> ElementXS;

        /// <summary>
        /// Holds the last size passed to UpdateFont; only the height affects the tier.
        /// </summary>
        public static double CurrHeight;
        public static double CurrWidth;

        static ResizedView()
        {
            ReInit();
        }

        /// <summary>
        /// FontsSize is reset to 0, which is also the band for heights of 1080 and up. FontChanged
        /// is therefore set here, so a first window at least 1080 high still gets its sizes
        /// applied.
        /// </summary>
        public static void ReInit()
        {
            ElementXXL = new List<object>();
            ElementXL = new List<object>();
            ElementL = new List<object>();
            ElementM = new List<object>();
            ElementS = new List<object>();
            ElementXS = new List<object>();
            FontChanged = true;

            FontXXL = 0;
            FontXL = 0;
            FontL = 0;
            FontM = 0;
            FontS = 0;
            FontXS = 0;
            FontsSize = 0;

            CurrHeight = 0;
            CurrWidth = 0;
        }

        /// <summary>
        /// Returns true only when it resized elements. For example, going from 900 to 950 high
        /// stays in band 1 and returns false. Going to 1200 switches to band 0 and sets every
        /// registered element to 36, 32, 28, 26, 22 or 20 by tier.
        /// </summary>
        public static bool UpdateFont(double actualHeight, double actualWidth)
        {
            CurrHeight = actualHeight;
            CurrWidth = actualWidth;
            setFont(actualHeight);

            // setFont never clears FontChanged, so a flag left true by ReInit forces one pass even
            // when the band is unchanged.
            if (!FontChanged)
            {
                return false;
            }

            foreach (var element in ElementXXL)
            {
                updateElementFont(element, FontXXL);
            }
            foreach (var element in ElementXL)
            {
                updateElementFont(element, FontXL);
            }
            foreach (var element in ElementL)
            {
                updateElementFont(element, FontL);
            }
            foreach (var element in ElementM)
            {
                updateElementFont(element, FontM);
            }
            foreach (var element in ElementS)
            {
                updateElementFont(element, FontS);
            }
            foreach (var element in ElementXS)
            {
                updateElementFont(element, FontXS);
            }
            FontChanged = false;

            return true;
        }

        /// <summary>
        /// Nothing checks for duplicates, so an element can be registered more than once or in
        /// several tiers. With update set, the element gets its tier's current size at once, and
        /// that size is 0 before the first UpdateFont.
        /// </summary>
        public static void AddElementFont(object element, FontSize fontSize, bool update = false)
        {
            switch (fontSize)
            {
                case FontSize.XXL:
                    ElementXXL.Add(element);
                    if (update)
                    {
                        updateElementFont(element, FontXXL);
                    }
                    break;
                case FontSize.XL:
                    ElementXL.Add(element);
                    if (update)
                    {
                        updateElementFont(element, FontXL);
                    }
                    break;
                case FontSize.L:
                    ElementL.Add(element);
                    if (update)
                    {
                        updateElementFont(element, FontL);
                    }
                    break;
                case FontSize.M:
                    ElementM.Add(element);
                    if (update)
                    {
                        updateElementFont(element, FontM);
                    }
                    break;
                case FontSize.S:
                    ElementS.Add(element);
                    if (update)
                    {
                        updateElementFont(element, FontS);
                    }
                    break;
                case FontSize.XS:
                    ElementXS.Add(element);
                    if (update)
                    {
                        updateElementFont(element, FontXS);
                    }
                    break;
            }
        }

        /// <summary>
        /// Removes one occurrence from the first tier list that holds the element and stops there,
        /// so an element registered twice keeps one entry.
        /// </summary>
        public static void RemoveElementFont(object element)
        {

            if (ElementXXL.Remove(element)) return;
            if (ElementXL.Remove(element)) return;
            if (ElementL.Remove(element)) return;
            if (ElementM.Remove(element)) return;
            if (ElementS.Remove(element)) return;
            ElementXS.Remove(element);
        }

        /// <summary>
        /// Bands are: height 1080 and above, 700 up to under 1080, and below 700. For example, a
        /// height of 800 gives band 1 with FontL 17. The tier sizes are rewritten on every call,
        /// but only a band change sets FontChanged.
        /// </summary>
        private static void setFont(double actualHeight)
        {

            int FontsSizeNow;
            if (actualHeight >= 1080)
            {
                FontsSizeNow = 0;
                FontXXL = 36;
                FontXL = 32;
                FontL = 28;
                FontM = 26;
                FontS = 22;
                FontXS = 20;
            }
            else if (actualHeight >= 700)
            {
                FontsSizeNow = 1;
                FontXXL = 24;
                FontXL = 22;
                FontL = 17;
                FontM = 16;
                FontS = 14;
                FontXS = 12;
            }
            else
            {
                FontsSizeNow = 2;
                FontXXL = 14;
                FontXL = 12;
                FontL = 11;
                FontM = 10;
                FontS = 8;
                FontXS = 6;

            }

            if (FontsSize != FontsSizeNow)
            {
                FontChanged = true;
            }

            FontsSize = FontsSizeNow;


        }

        /// <summary>
        /// Type checks run in order and only the first match applies; elements of other types are
        /// left unchanged. Images and borders get 1.5 times the size as width and height, so 22
        /// gives 33. ButtonItemCash is tested before the general Button branch because it derives
        /// from Button, which lets its picture be resized too. Minimum sizes are set to 0 so an
        /// earlier minimum cannot keep an element larger than its new size.
        /// </summary>
        private static void updateElementFont(object element, int fontSize)
        {
            if (element is Label label)
            {
                label.FontSize = fontSize;
                label.MinHeight = 0;
            }
            else if( element is TextBox textBox)
            {
                textBox.FontSize = fontSize;
                textBox.MinHeight = 0;
            }
            else if (element is TextBlock textblock)
            {
                textblock.FontSize = fontSize;
            }
            else if (element is ButtonCust custButton)
            {
                custButton.FontSize = fontSize;
                if (custButton.Image != null)
                {
                    custButton.Image.Width = fontSize * 1.5;
                    custButton.Image.Height = fontSize * 1.5;
                    custButton.Image.MinHeight = 0;
                }
                if(custButton.Label != null)
                {
                    custButton.Label.FontSize = fontSize;
                }
                custButton.MinWidth = 0;
                custButton.MinHeight = 0;
            }
            else if (element is Image image)
            {
                image.Width = fontSize * 1.5;
                image.Height = fontSize * 1.5;
                image.MinHeight = 0;
                image.MinWidth = 0;
            }
            else if (element is Border border)
            {
                border.Width = fontSize * 1.5;
                border.Height = fontSize * 1.5;
                border.MinHeight = 0;
                border.MinWidth = 0;
            }
            else if (element is Classes.CashControl.ButtonItemCash buttonCash)
            {
                buttonCash.FontSize = fontSize;
                if(buttonCash.Image != null)
                {
                    buttonCash.Image.Width = fontSize * 1.5;
                    buttonCash.Image.Height = fontSize * 1.5;
                    buttonCash.Image.MinHeight = 0;
                }
                buttonCash.MinWidth = 0;
                buttonCash.MinHeight = 0;
            }
            else if  (element is Button button)
            {
                button.FontSize = fontSize;
                button.MinWidth = 0;
                button.MinHeight = 0;
            }
            else if (element is VisualApplicationFramework.PopUp popup)
            {
                popup.FontSize = fontSize;
            }
        }

        /// <summary>
        /// Sizes a PopUp by tier: the popup itself and its content message at L, its image and
        /// message at XL, and its three buttons at S. Each part goes through updateElementFont, so
        /// its type decides which properties change.
        /// </summary>
        public static void UpdatePopUp(VisualApplicationFramework.PopUp popUp)
        {
            updateElementFont(popUp, FontL);
            updateElementFont(popUp.ImgCtx, FontXL);
            updateElementFont(popUp.ContentMessage, FontL);
            updateElementFont(popUp.Message, FontXL);
            updateElementFont(popUp.Button_No, FontS);
            updateElementFont(popUp.Button_Ok, FontS);
            updateElementFont(popUp.Button_Yes, FontS);
        }

    }
}
