// Namespaces that files of 002 import but that hold no type in this tree (the usings are
// left over); declared empty so that those usings resolve.
namespace Drasavo.MathHelpers { }
namespace Drasavo.Logging { }
namespace Drasavo.IO.S52 { }
namespace Drasavo.IO.S57 { }
