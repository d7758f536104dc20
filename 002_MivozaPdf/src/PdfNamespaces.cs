// Namespaces that files of the library import (`using`) but that hold no type of their own:
// they are declared here, empty, so that those imports resolve.
namespace Mivoza.Pdf.Internal { }
namespace Mivoza.Pdf.Resources { }
namespace Mivoza.Pdf.Navigation { }
namespace Mivoza.Pdf.Core.Data { }
namespace Mivoza.Pdf.Core.IO { }
namespace Mivoza.Pdf.Graphics.Drawing { }
namespace Mivoza.Pdf.Graphics.Images { }
