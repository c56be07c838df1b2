using UnityEngine;

namespace tk2dRuntime
{
  /// <summary>
  /// Interface for MonoBehaviours that have a sprite collection attached
  /// in the editor.
  /// </summary>
  public interface ISpriteCollectionForceBuild
  {
    /// <summary>
    /// If <see cref="ISpriteCollectionForceBuild"/> is using the selected sprite collection, return true.
    /// </summary>
    bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection);

    /// <summary>
    /// Force a rebuild of any sprite related to this sprite collection.
    /// </summary>
    void ForceBuild();
  }
}
