using UnityEngine;
using System.Collections.Generic;

// Opens/closes the scene's dialogs by name and passes mouse presses to the open ones, the last opened first.
public class DialogManager : MonoBehaviour
{
	public TDialog[] _Dialogs = null;
	public Camera _Camera = null;				// camera that sees the dialogs (Camera.main when empty)
	
	private List<TDialog> m_vOpened = new List<TDialog>();
	
	public int NumOpenedDialogs
	{
		get { return m_vOpened.Count; }
	}
	
	public TDialog this[string strName]
	{
		get
		{
			for(int i = 0; i < _Dialogs.Length; ++i)
			{
				if(_Dialogs[i] && _Dialogs[i].name == strName)
				{
					return _Dialogs[i];
				}
			}
			return null;
		}
	}
	
	//----------------------------
	void Awake()
	{
		for(int i = 0; i < _Dialogs.Length; ++i)
		{
			_Dialogs[i].EvDialogEndHiding += EvDialogClosed;
			_Dialogs[i].EvDialogDestroyed += EvDialogClosed;
		}
	}
	
	//----------------------------
	public void ShowDialog(string strName)
	{
		TDialog coDialog = this[strName];
		if(!coDialog)
		{
			Debug.LogError("DialogManager: no dialog " + strName);
			return;
		}
		m_vOpened.Remove(coDialog);
		m_vOpened.Add(coDialog);
		coDialog.Visible = true;
	}
	
	//----------------------------
	public void HideDialog(string strName)
	{
		TDialog coDialog = this[strName];
		if(!coDialog)
		{
			Debug.LogError("DialogManager: no dialog " + strName);
			return;
		}
		m_vOpened.Remove(coDialog);
		coDialog.Visible = false;
	}
	
	//----------------------------
	// true when the press was taken by a dialog (a button hit, or a modal dialog open)
	public bool EvMouseButtonDown(Vector3 vPos)
	{
		Camera coCamera = _Camera ? _Camera : Camera.main;
		Ray coRay = coCamera.ScreenPointToRay(vPos);
		return SendToOpened(coDialog =>
		{
			bool bHit = coDialog.IsActive && IsButtonHit(coDialog, coRay);
			coDialog.EvMouseButtonDown(vPos, coCamera);
			return bHit;
		});
	}
	
	//----------------------------
	public void EvMouseButton(Vector3 vPos)
	{
		SendToOpened(coDialog => { coDialog.EvMouseButton(vPos); return false; });
	}
	
	//----------------------------
	public void EvMouseButtonUp(Vector3 vPos)
	{
		SendToOpened(coDialog => { coDialog.EvMouseButtonUp(vPos); return false; });
	}
	
	//----------------------------
	// fEvent to the open dialogs, the last opened first, until it returns true or a dialog is modal; true when it stopped
	bool SendToOpened(System.Func<TDialog, bool> fEvent)
	{
		TDialog[] tOpened = m_vOpened.ToArray();
		for(int i = tOpened.Length - 1; i >= 0; --i)
		{
			if(tOpened[i] && (fEvent(tOpened[i]) || tOpened[i].IsModal))
			{
				return true;
			}
		}
		return false;
	}
	
	//----------------------------
	bool IsButtonHit(TDialog coDialog, Ray coRay)
	{
		if(coDialog._Buttons == null)
		{
			return false;
		}
		RaycastHit rcHit;
		for(int i = 0; i < coDialog._Buttons.Length; ++i)
		{
			if(coDialog._Buttons[i] && coDialog._Buttons[i].Raycast(coRay, out rcHit, Mathf.Infinity))
			{
				return true;
			}
		}
		return false;
	}
	
	//----------------------------
	void EvDialogClosed(string strDialogName)
	{
		m_vOpened.RemoveAll(coDialog => !coDialog || coDialog.name == strDialogName);
	}
}
