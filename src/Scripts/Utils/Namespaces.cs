// Namespaces the game's files import without using a type from them.
namespace Rennotra.Utils {
}

namespace ObnoTia.UI {
}
