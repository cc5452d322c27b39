// Stand-in for Unity's Input System package: the scripts only name its namespaces in a using.
namespace UnityEngine.InputSystem { }
namespace UnityEngine.InputSystem.UI { }
