// Namespaces that files import and that hold no type of their own.
namespace Assets.scripts.helper { }
namespace transitions { }
namespace scene.ui.overlay.fullscreen { }
namespace drataVio.factories { }
namespace drataVio.global { }
namespace drataVio.i18n { }
namespace drataVio.core.data { }
namespace drataVio.core.messaging { }
namespace drataVio.models.Conversation { }
namespace drataVio.models.effects { }
namespace drataVio.models.params_ { }
