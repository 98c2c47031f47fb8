using UnityEngine;

/// <summary>
/// Holder of one battle popup (recovery, card or medal drop). It keeps the popup over a world point
/// as the battle camera moves, plays its in, shows it for the display time, plays its out and then
/// destroys itself.
/// </summary>
public class PopupRoot : MonoBehaviour
{
	private PopupBase m_popup;
	private Vector3 m_worldPos;
	private Camera m_worldCam;
	private Camera m_uiCam;
	private float m_dispTime;
	private float m_tc;
	private int m_ph = -1;	// -1 not started, 0 in, 1 shown, 2 out

	void OnDestroy()
	{
		m_popup = null;
		m_worldCam = null;
		m_uiCam = null;
	}

	public void Init(PopupBase popup, Vector3 worldPos, Camera worldCam, Camera uiCam, float dispTime)
	{
		m_popup = popup;
		m_worldPos = worldPos;
		m_worldCam = worldCam;
		m_uiCam = uiCam;
		m_dispTime = dispTime;
		m_tc = 0f;
		UpdatePosition();
		m_popup.In();
		m_ph = 0;
	}

	void Update()
	{
		if (m_ph < 0) {
			return;
		}
		UpdatePosition();
		switch (m_ph) {
		case 0:
			// The display time counts from the end of the in tweens.
			if (!IsPlaying()) {
				m_tc = 0f;
				m_ph = 1;
			}
			break;
		case 1:
			m_tc += Time.deltaTime;
			if (m_tc >= m_dispTime) {
				if (m_popup != null) {
					m_popup.Out();
				}
				m_ph = 2;
			}
			break;
		case 2:
			if (!IsPlaying()) {
				m_ph = -1;
				Destroy(gameObject);
			}
			break;
		}
	}

	private void UpdatePosition()
	{
		Vector3 pos;
		BUtil.ConvPosition(out pos, m_worldPos, m_worldCam, m_uiCam);
		// On the UI plane, as the other battle UI placed from world points.
		pos.z = 0f;
		transform.position = pos;
	}

	private bool IsPlaying()
	{
		foreach (UITweener tw in GetComponentsInChildren<UITweener>()) {
			if (tw.enabled && tw.style == UITweener.Style.Once) {
				return true;
			}
		}
		return false;
	}
}
