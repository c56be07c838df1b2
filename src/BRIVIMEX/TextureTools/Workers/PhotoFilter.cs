/*
 * Enumerates three named photo filter choices for the texture workers.
 */
using UnityEngine;
using BRIVIMEX.TextureTools;
namespace BRIVIMEX.TextureTools.Workers {
    public enum PhotoFilter {
        Sepia,
        InstaRetro,
        Warm70s,
    }

}
