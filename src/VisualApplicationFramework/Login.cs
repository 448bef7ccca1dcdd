using Common.GlobalProperties;
using Common.Helper;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using StandardHelper.Enum;

namespace VisualApplicationFramework
{
    /// <summary>
    /// Operator login with the logo of the CeDi. Accedi raises OnLogin; the handler checks Username
    /// and Password and, on success, calls UpdateBuffer and closes the window. The last user names
    /// are kept in a file next to the program and offered under the user field.
    /// </summary>
    public class Login : Window
    {
        private const int BufferSize = 5;
        private static readonly string _bufferPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LoginBuffer.txt");
        private bool _isCash;

        public Login(bool isCash, CeDiType ceDiType)
        {
            Title = "Login";
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            IsCash = isCash;

            var panel = new StackPanel { Margin = new Thickness(20), Width = 320 };
            byte[] logo = ceDiLogo(ceDiType);
            if (logo != null)
            {
                panel.Children.Add(new Image { Source = ImageHelper.ToBitmapImage(logo), Height = 80, Margin = new Thickness(0, 0, 0, 15) });
            }

            panel.Children.Add(new Label { Content = NerpLabels._Labels.Labels.User });
            Username = new TextBox();
            panel.Children.Add(Username);

            string[] lastUsers = readBuffer();
            var lastUsersList = new ListBox { ItemsSource = lastUsers, Margin = new Thickness(0, 5, 0, 0) };
            lastUsersList.Visibility = lastUsers.Length == 0 ? Visibility.Collapsed : Visibility.Visible;
            lastUsersList.SelectionChanged += (s, e) =>
            {
                Username.Text = lastUsersList.SelectedItem as string;
                Password.Focus();
            };
            panel.Children.Add(lastUsersList);

            panel.Children.Add(new Label { Content = "Password" });
            Password = new PasswordBox();
            panel.Children.Add(Password);

            var btnLogin = new Button { Content = NerpLabels._Labels.Labels.Login, IsDefault = true, Margin = new Thickness(0, 15, 0, 0), Padding = new Thickness(10, 5, 10, 5) };
            btnLogin.Click += (s, e) => OnLogin?.Invoke(this, new OnLoginEventArgs());
            panel.Children.Add(btnLogin);
            Content = panel;

            // The last user is proposed, so usually only the password is left to type.
            Username.Text = lastUsers.FirstOrDefault() ?? "";
            // While the login shows, no operator works at the till: the daily closing may run.
            Closed += (s, e) => GlobalPropertyCash.Instance().IsOnLogin = false;
            Loaded += (s, e) =>
            {
                GlobalPropertyCash.Instance().IsOnLogin = true;
                if (Username.Text == "")
                {
                    Username.Focus();
                }
                else
                {
                    Password.Focus();
                }
            };
        }

        public event EventHandler<OnLoginEventArgs> OnLogin;

        public TextBox Username { get; }

        public PasswordBox Password { get; }

        /// <summary>
        /// On the till's touch screen the window uses a larger font.
        /// </summary>
        public bool IsCash
        {
            get { return _isCash; }
            set
            {
                _isCash = value;
                FontSize = value ? 20 : SystemFonts.MessageFontSize;
            }
        }

        /// <summary>
        /// Puts the user first among the last user names and saves them.
        /// </summary>
        public void UpdateBuffer(string user)
        {
            var users = new[] { user }.Concat(readBuffer().Where(w => !string.Equals(w, user, StringComparison.OrdinalIgnoreCase)))
                .Take(BufferSize);
            try
            {
                File.WriteAllLines(_bufferPath, users);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // The list is only a convenience: a folder that can't be written must not stop the login.
            }
        }

        private static string[] readBuffer()
        {
            try
            {
                return File.Exists(_bufferPath) ? File.ReadAllLines(_bufferPath) : new string[0];
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return new string[0];
            }
        }

        private static byte[] ceDiLogo(CeDiType ceDiType)
        {
            switch (ceDiType)
            {
                case CeDiType.Ard:
                    return LocalResources.Resources.Logo_Ard_Img;
                case CeDiType.Cds:
                    return LocalResources.Resources.Logo_Cds_Img;
                case CeDiType.Coop:
                    return LocalResources.Resources.Logo_Coop_Img;
                case CeDiType.Sisa:
                    return LocalResources.Resources.Logo_Sisa_Img;
                default:
                    return null;
            }
        }
    }
}
