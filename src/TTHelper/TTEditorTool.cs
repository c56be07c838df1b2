/*
 * Enumerates the texture editor tools: select, hand, crop, pencil and brush.
 */
using UnityEngine;
using TTHelper.UI;
using TTHelper.UI.Windows.Panels;

namespace TTHelper
{
	public enum TTEditorTool {
		SELECT,
		HAND,
		CROP,
        PENCIL,
        BRUSH
	}
}
