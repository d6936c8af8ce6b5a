/*
 * Namespaces some files import while nothing they use lives there; declared so the imports resolve.
 */
namespace LANLETRA.Collections { }
namespace Game { }
