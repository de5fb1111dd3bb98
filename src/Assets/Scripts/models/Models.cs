/*
 * Static facade that exposes each model singleton through a short property, so callers write
 * Models.town instead of Town.instance. InitManager creates a NextModelManager without keeping a
 * reference to it.
 */
using drataVio.core;
using drataVio.models;
using drataVio.models.manager;

namespace drataVio.models {
  public abstract class Models {
  
    protected Models() {}

    public static void InitManager() {
      new NextModelManager();
    }

    public static User        user        { get { return User       .instance; } }
    public static Town        town        { get { return Town       .instance; } }
    public static Group       group       { get { return Group      .instance; } }
    public static Map         map         { get { return Map        .instance; } }
    public static Wares       wares       { get { return Wares      .instance; } }
    public static All         all         { get { return All        .instance; } }
    public static Constants   con         { get { return Constants  .instance; } }
    public static Localization i18n       { get { return Localization.instance; } }
    public static Payment     payment     { get { return Payment    .instance; } }
  }
}
