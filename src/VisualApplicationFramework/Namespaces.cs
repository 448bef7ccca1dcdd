// Namespaces of the framework that the screens import but take no type from.
namespace VisualApplicationFramework.Attribute
{
}

namespace VisualApplicationFramework.Button_User
{
}

namespace VisualApplicationFramework.Container
{
}

namespace VisualApplicationFramework.Enum
{
}

namespace VisualApplicationFramework.Resizing
{
}

namespace VisualApplicationFramework.UI
{
}

namespace VisualApplicationFramework.Vkb
{
}

namespace VisualApplicationFramework.Controls.CustomControl.Barcode
{
}

namespace VisualApplicationFramework.Controls.CustomControl.BarcodeReader
{
}
