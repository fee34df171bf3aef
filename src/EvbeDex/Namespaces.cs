// Namespaces that files name in their usings and that hold nothing yet.
namespace EvbeDex.RGReload { }
namespace RGReload.Common { }
namespace EvbeDex.Utility { }
