// Stand-in for Windows Runtime namespaces that the app's files import but call nothing of: one type each, so that the imports resolve.
namespace Windows.System.Threading
{
    public static partial class ThreadPool { }
}

namespace Windows.System.UserProfile
{
    public static partial class UserInformation { }
}

namespace Windows.System.Display
{
    public sealed partial class DisplayRequest { }
}

namespace Windows.Storage.Search
{
    public sealed partial class QueryOptions { }
}

namespace Windows.UI.Core.AnimationMetrics
{
    public sealed partial class AnimationDescription { }
}

namespace Windows.UI.Xaml.Resources
{
    public partial class CustomXamlResourceLoader { }
}

namespace Windows.UI.Xaml.Documents
{
    public sealed partial class Run { }
}

namespace Windows.ApplicationModel.Core
{
    public static partial class CoreApplication { }
}

namespace Windows.ApplicationModel.Email
{
    public sealed partial class EmailMessage { }
}
