// Stand-in for the Windows.System.Threading and Windows.System.UserProfile namespaces, which the scan files import but call nothing of.
namespace Windows.System.Threading
{
    public static partial class ThreadPool { }
}

namespace Windows.System.UserProfile
{
    public static partial class UserInformation { }
}
