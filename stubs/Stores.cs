// Stand-in for the Stores namespace (an outside store helper): imported by the scripts, nothing of it used.
namespace Stores
{
}
