// Stand-in for the namespace Microsoft.WindowsCE.Forms of the Windows CE runtime, which Form1
// names in a using directive and calls nothing from.
namespace Microsoft.WindowsCE.Forms
{
}
