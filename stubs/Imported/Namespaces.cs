// Stand-ins for libraries that src/ imports but never uses: an empty namespace each.
namespace Zenject { }
namespace UniJSON { }
namespace VRMShaders { }
namespace VrmRuntimeLoader { }
