// Stand-in for the host program's AtomNET library, which can't be had. The host hands the control
// a MiddleMan; the control calls none of its members.
namespace AtomNET
{
    public class MiddleMan
    {
    }
}
