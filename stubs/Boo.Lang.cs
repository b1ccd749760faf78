// Stand-in for Boo's runtime library (Boo.Lang), which is not served: only the member that the
// scripts compiled from Boo call.
namespace Boo.Lang
{
}

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		// Boo's + on two strings.
		public static string op_Addition(string lhs, string rhs)
		{
			return lhs + rhs;
		}
	}
}
