// Namespaces that the scripts import and nothing in them is used.
namespace Oblarel.Triangle.Models.Json { }
namespace Oblarel.Triangle.General.Stages { }
namespace Oblarel.Triangle.Repositories { }
