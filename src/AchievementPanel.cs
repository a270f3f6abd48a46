/*
 * Shows a fixed, non-selectable notice popup through AlertManager with no callbacks attached.
 */
using UnityEngine;

public class AchievementPanel : MonoBehaviour
{
    public void Open()
	{
		AlertManager.instance.Popup(
			"비극: 공사 중!",
			"할 말이 없습니다.\n빠른 시간 안에 돌아오겠습니다.\n힘을 나눠 주ㅅ... 아닙니다!",
			OnYes: null,
			OnCancel: null,
			selectable: false);
	}
}
