// Stand-in for DOTween (DG.Tweening): its sub-namespaces, which the project names in usings but takes nothing from;
// each holds one empty type so that the usings resolve.
namespace DG.Tweening.Core { static class CoreNamespace { } }
namespace DG.Tweening.Core.Easing { static class EasingNamespace { } }
namespace DG.Tweening.Plugins { static class PluginsNamespace { } }
namespace DG.Tweening.Plugins.Core { static class PluginsCoreNamespace { } }
namespace DG.Tweening.Plugins.Core.PathCore { static class PathCoreNamespace { } }
namespace DG.Tweening.Plugins.Options { static class OptionsNamespace { } }
