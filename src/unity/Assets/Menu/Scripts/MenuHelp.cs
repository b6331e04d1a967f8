using UnityEngine;
using System.Collections;

/// <summary>
/// Help carousel. The images sit along local x, DistanceBtwPictures apart, and the active image
/// eases to x = 0 while the others follow at fixed spacing.
/// </summary>
[AddComponentMenu ("Scripts/GUI/MenuHelp")]
public class MenuHelp : MonoBehaviour
{
	
	private enum EDragDir
	{
		NO_DRAG,
		DRAG_LEFT,
		DRAG_RIGHT
	};
	
	
	public enum EUnlockHelp
	{
		/// <summary>
		/// Starting at -1 makes MONSTER_RED_FAST 0, with each later entry one higher, so inserting
		/// an entry shifts every value after it.
		/// </summary>
		HELP_UNLOCK_NOTHING = -1,
		MONSTER_RED_FAST,
		MONSTER_RED_NORMAL,
		MONSTER_RED_SLOW,
		MONSTER_BLUE_FAST,
		MONSTER_BLUE_NORMAL,
		MONSTER_BLUE_SLOW,
		
		BONUS_COIN,
		BONUS_UPGRADE,
		BONUS_QUAKE,
		BONUS_SLOW,
		BONUS_TORNADO,
		BONUS_METEOR,
		BONUS_STORM,
        BONUS_BUKA,
		
		TOWER_R,
		TOWER_RB,
		TOWER_B,
		TOWER_BRAIN,
		TOWER_SLOW,
		TOWER_MONEY,
		TOWER_TESLA,
		TOWER_TWIN,
        TOWER_LASER,
		
		TOWER_GENERAL
	};
	
	public float ScrollSpeed = 1.0f;
	//Distance between pictures
	public float DistanceBtwPictures = 3.0f;
	public float MouseSensibility = 0.01f;
	public TextMesh _PageNumber;
	public GameObject[] HelpImages;
	public AudioSource _SfxNextPrev;
	public ArrowFlasher _ArrowBack;
	
	private MainMenuCameraScript m_COCameraScrypt = null;
	
	private bool m_bDragObj = false;
	private int m_nLastHelpIndex = 0;
	private float m_fMaxPosX = 0.0f;
	
	private Vector3 m_vLastMousePos = new Vector3();
	
	bool m_bShowImgOnClick = true;
	
	
	//Var to control the active "page"
	private int m_nActiveImg  = 0;
	private Vector3 m_vTmp = new Vector3();
	
	private GameObject m_GOGoBack = null;
	private GameObject m_GONextImg = null;
	private GameObject m_GOPrevImg = null;
	private MenuMonsterEye m_COMonsterEye = null;
	private EDragDir m_eDragDir = EDragDir.NO_DRAG;
	
	private bool m_bActive = false;
	
	private float m_fDefaultScrollSpeed = 0.0f;
	
#region PUBLIC_METHODS
	//Called when when the GUI need to get the Objects 
	private void Start ()
	{
		// Needs children named GoBack, NextImg, PrevImg and EyeOfTheBird; if one is missing,
		// FindChild gives null and .gameObject throws here.
		m_COCameraScrypt = Camera.main.GetComponent<MainMenuCameraScript>();
		
		m_GOGoBack = transform.FindChild("GoBack").gameObject;
		m_GONextImg = transform.FindChild("NextImg").gameObject;
		m_GOPrevImg = transform.FindChild("PrevImg").gameObject;
		m_COMonsterEye = transform.FindChild("EyeOfTheBird").gameObject.GetComponent<MenuMonsterEye>();
		
		// With one image or none, nothing is laid out and m_nLastHelpIndex and m_fMaxPosX stay 0.
		if( HelpImages.Length > 1 )
		{
			m_vTmp =  HelpImages[0].transform.localPosition;
			// Each image must be placed DISTANCE_BTW_PICTURE away from the last one
			for(int nCount = 1 ; nCount < HelpImages.Length ; nCount ++ )
			{
				m_vTmp.x += DistanceBtwPictures;
				HelpImages[nCount].transform.localPosition = m_vTmp;
				//Disable all the images except the first
				HelpImages[nCount].SetActiveRecursively(false);
		    }
			
				//Vars to limit the drag feature
			m_nLastHelpIndex = HelpImages.Length - 1;
			// With three images, the first at x 0 and spacing 3, this is 6. Restart later adds a
			// third of the spacing.
			m_fMaxPosX = HelpImages[HelpImages.Length-1].transform.localPosition.x;
		}
		
		m_fDefaultScrollSpeed = ScrollSpeed;
		
		_PageNumber.text = "(1/"+HelpImages.Length+")";
		
		// Update stays off until the help button event re-enables the component.
		enabled = false;
		
		// The event is static, so OnDestroy must unsubscribe. A new delegate with the same target
		// and method compares equal, so the removal matches.
		MainMenuCameraScript.EventBtnHelpPressed += new MainMenuCameraScript.delegateVoid(EvButtonHelpPressed); 
	}
	
	void OnDestroy()
	{
		MainMenuCameraScript.EventBtnHelpPressed -= new MainMenuCameraScript.delegateVoid(EvButtonHelpPressed); 
	}
	
	private void Update()
	{
		if(HelpImages.Length == 0)
			return;
		
		// Input is ignored until the camera's Position passes 0.9.
		if (m_bActive == false &&
			m_COCameraScrypt.Position > 0.9f)
		{
			m_bActive = true;
		}
	
		//ActiveImage can not be -1
		if (m_nActiveImg == 0 && m_GOPrevImg.active)
		{
			m_GOPrevImg.SetActiveRecursively(false);	
		}
		else if (m_nActiveImg > 0 && m_GOPrevImg.active == false)
		{
			m_GOPrevImg.SetActiveRecursively(true);
		}
		
		//ActiveImage can not be equal or greater then images length
		if (m_nActiveImg == HelpImages.Length - 1 && m_GONextImg.active)
		{
			m_GONextImg.SetActiveRecursively(false);
		}
		else if (m_nActiveImg < HelpImages.Length - 1 && m_GONextImg.active == false)
		{
			m_GONextImg.SetActiveRecursively(true);
		}
		
		if( m_bDragObj && Input.GetMouseButtonUp(0) )
		{
			if( m_eDragDir == EDragDir.DRAG_LEFT)
			{
				//Algorithm to know wich image is the nearest to the center of the screen
				m_nActiveImg = 0;
				// Finds the last image at or left of centre. The one after it is then taken if
				// this image is at least a third of the spacing off centre (1.0 with spacing 3):
				// at -1.2 it advances, at -0.5 it stays.
				while( m_nActiveImg + 1 < HelpImages.Length && HelpImages[m_nActiveImg+1].transform.localPosition.x <= 0.0f)
					++m_nActiveImg;
				
				//Check if image is on right direction
				if( m_nActiveImg + 1 < HelpImages.Length )
				{
					if( Mathf.Abs(HelpImages[m_nActiveImg].transform.localPosition.x) >= DistanceBtwPictures / 3.0f)
					{
						m_nActiveImg++;
						m_COMonsterEye.LookAt(315.0f);	
					}
				}
				_PageNumber.text = "("+(m_nActiveImg+1).ToString()+"/"+HelpImages.Length+")";
			}
			else if( m_eDragDir == EDragDir.DRAG_RIGHT)
			{
				m_nActiveImg = HelpImages.Length - 1;
				// Mirror of the left case: finds the first image at or right of centre and steps
				// back past it once the same third-of-spacing threshold is reached.
				while( m_nActiveImg - 1 >= 0 && HelpImages[m_nActiveImg-1].transform.localPosition.x >= 0.0f)
					--m_nActiveImg;
				
				if( m_nActiveImg-1 >= 0 )
				{
					if( Mathf.Abs(HelpImages[m_nActiveImg].transform.localPosition.x) >= DistanceBtwPictures / 3.0f)
					{
						m_nActiveImg--;
						m_COMonsterEye.LookAt(225.0f);
					}
				}	
				_PageNumber.text = "("+(m_nActiveImg+1).ToString()+"/"+HelpImages.Length+")";
			}
			
			m_bDragObj = false;
		}
		
		if (m_bActive && Input.GetKeyUp(KeyCode.Escape))
		{
			for( int nCount = 0; nCount < HelpImages.Length; ++nCount )
			{
				if( nCount != m_nActiveImg )
					HelpImages[nCount].SetActiveRecursively(false);
			}
			m_COCameraScrypt.HelpDialog_GoBack();
			m_bActive = false;
			enabled = false;
			_ArrowBack.Disable();
		}
		
		if( m_bActive && Input.GetMouseButtonDown(0) )
		{
			// The first click after opening is swallowed until the camera passes 0.98. Then the
			// hidden pages are shown and the full scroll speed that Restart quartered comes back.
			if(m_bShowImgOnClick)
			{
				if ( m_COCameraScrypt.Position > 0.98f )
				{
					m_bShowImgOnClick = false;
			
					for(int nCount = 1; nCount < HelpImages.Length ; nCount ++ )
					{
						HelpImages[nCount].SetActiveRecursively(true);	
					}
					ScrollSpeed = m_fDefaultScrollSpeed;
				}
				else
					return;
			}
			m_vLastMousePos = Input.mousePosition;
			// A click with no mouse movement leaves NO_DRAG, so releasing it does not change the
			// page.
			m_eDragDir = EDragDir.NO_DRAG;
			
			RaycastHit coHit;
			// GoBack, NextImg and PrevImg are tested in that order before the carousel's own
			// collider, and the first hit wins. Only the carousel collider starts a drag.
			if( m_GOGoBack.collider.Raycast( Camera.main.ScreenPointToRay(Input.mousePosition), out coHit, Mathf.Infinity ) )
			{
				//Sound
				AudioSource coAudio = m_GOGoBack.GetComponentInChildren<AudioSource>();
				if( coAudio )
					coAudio.Play();
				
				for( int nCount = m_nActiveImg+1; nCount < HelpImages.Length; ++nCount )
				{
					HelpImages[nCount].SetActiveRecursively(false);	
				}
				for( int nCount = m_nActiveImg-1; nCount >= 0; --nCount )
				{
					HelpImages[nCount].SetActiveRecursively(false);	
				}
				m_COCameraScrypt.HelpDialog_GoBack();
				m_bActive = false;
				enabled = false;	
				_ArrowBack.Disable();
			}
			else if( m_GONextImg.collider.Raycast( Camera.main.ScreenPointToRay(Input.mousePosition), out coHit, Mathf.Infinity ))
			{
				if( m_nActiveImg + 1 < HelpImages.Length)
				{
					m_nActiveImg++;
					m_COMonsterEye.LookAt(315.0f);
					_SfxNextPrev.Play();
					_PageNumber.text = "("+(m_nActiveImg+1).ToString()+"/"+HelpImages.Length+")";
				}
			}
			else if( m_GOPrevImg.collider.Raycast( Camera.main.ScreenPointToRay(Input.mousePosition), out coHit, Mathf.Infinity ))
			{
				if( m_nActiveImg-1 >= 0)
				{
					m_nActiveImg--;
					m_COMonsterEye.LookAt(225.0f);
					_SfxNextPrev.Play();
					_PageNumber.text = "("+(m_nActiveImg+1).ToString()+"/"+HelpImages.Length+")";
				}
			}
			else if( collider.Raycast( Camera.main.ScreenPointToRay(Input.mousePosition), out coHit, Mathf.Infinity ))
			{
				m_bDragObj = true;
			}
			
		}
		
		if( m_bDragObj && Input.GetMouseButton(0) )
		{
			//With this mouse position restriction its imposible to change to another image by draging and carefull in where the user draged he can skip more then one image
			Vector3 vMovement = (Input.mousePosition - m_vLastMousePos) * MouseSensibility;
			//Dont update the position if the mouse didnt move (call the magnitude only one time for optimazation)
			float fSpeed = vMovement.magnitude;
			if(fSpeed > 0.0f) 
			{
				
				float fTmp = vMovement.x;
				//Clamp the pstion of the last image
				vMovement = HelpImages[m_nLastHelpIndex].transform.localPosition;
				vMovement.x += fTmp;
	
				vMovement.x = Mathf.Clamp(vMovement.x, -DistanceBtwPictures/3.0f, m_fMaxPosX);
				HelpImages[m_nLastHelpIndex].transform.localPosition = vMovement;
				
				//Place the other pictures relative to the last
				//VERY IMPORTANT Distance between each must be equal to DISTANCE_BTW_PICTURES
				Vector3 vPrevPos;
				vPrevPos = new Vector3();
				vPrevPos = HelpImages[m_nLastHelpIndex].transform.localPosition;
				for(int nCount = m_nLastHelpIndex - 1 ; nCount >= 0 ; nCount --)
				{
					vPrevPos.x -= DistanceBtwPictures;
					HelpImages[nCount].transform.localPosition = vPrevPos;
				}
			}
		
			//Re assing the new last mouse position
			if( Input.mousePosition.x > m_vLastMousePos.x )
			{
				m_eDragDir = EDragDir.DRAG_RIGHT;
			}
			else if ( Input.mousePosition.x < m_vLastMousePos.x )
			{
				m_eDragDir = EDragDir.DRAG_LEFT;
			}
			
			m_vLastMousePos = Input.mousePosition;
		}
		
		if( m_bActive && !m_bDragObj )
		{
			//The active image goes to the zero x localposition (center of the parent)
			//Lerp where ScrollSpeed is the time to arrive there
			m_vTmp = HelpImages[m_nActiveImg].transform.localPosition;
			// Mathf.Lerp clamps ScrollSpeed to 0..1 and uses it as the fraction of the remaining
			// distance covered per frame. 1 snaps at once, 0.25 moves a quarter each frame, so
			// speed depends on frame rate.
			m_vTmp.x = Mathf.Lerp(m_vTmp.x, 0.0f,ScrollSpeed);
			HelpImages[m_nActiveImg].transform.localPosition = m_vTmp; 
			
			//Put the remaning pictures RELATIVE to the active image
			m_vTmp = HelpImages[m_nActiveImg].transform.localPosition;
			for( int nCount = m_nActiveImg + 1; nCount < HelpImages.Length; ++nCount )
			{
				m_vTmp.x += DistanceBtwPictures;
				HelpImages[nCount].transform.localPosition = m_vTmp;
			}
			m_vTmp = HelpImages[m_nActiveImg].transform.localPosition;
			for( int nCount = m_nActiveImg - 1 ; nCount >= 0 ; --nCount )
			{
				m_vTmp.x -= DistanceBtwPictures;
				HelpImages[nCount].transform.localPosition = m_vTmp;	
			}
			
		}
	}

#endregion
	
#region PRIVATE_METHODS
	
	/// <summary>
	/// Resets to page 1 with every other page hidden. The first image starts one spacing right of
	/// centre so it slides in.
	/// </summary>
	private void Restart()
	{
		if(HelpImages.Length > 1)
		{
			HelpImages[m_nActiveImg].transform.localPosition =  Vector3.zero;
			m_vTmp =  Vector3.zero;
			HelpImages[0].transform.localPosition =  m_vTmp;
			HelpImages[0].SetActiveRecursively(true);
			m_nActiveImg = 0;
			// Each image must be placed DISTANCE_BTW_PICTURE away from the last one
			for(int nCount = 1 ; nCount < HelpImages.Length ; nCount ++ )
			{
				m_vTmp.x += DistanceBtwPictures;
				HelpImages[nCount].transform.localPosition = m_vTmp;
				//Disable all the images except the first
				HelpImages[nCount].SetActiveRecursively(false);
		    }
			
				//Vars to limit the drag feature
			m_nLastHelpIndex = HelpImages.Length - 1;
			m_fMaxPosX = HelpImages[HelpImages.Length-1].transform.localPosition.x + DistanceBtwPictures/3.0f;
			m_bShowImgOnClick = true;
			
			//Se o first help coming from center
			m_vTmp.x = DistanceBtwPictures;
			HelpImages[0].transform.localPosition = m_vTmp;
			m_GONextImg.SetActiveRecursively(true);
			m_GOPrevImg.SetActiveRecursively(false);
			
			// A quarter speed for the entry slide; the first accepted click restores it.
			ScrollSpeed = m_fDefaultScrollSpeed/4.0f;
			
			_PageNumber.text = "(1/"+HelpImages.Length+")";
		}
		else
		{
			// With one image or none, both arrows stay hidden and the layout is not touched.
			m_GONextImg.SetActiveRecursively(false);
			m_GOPrevImg.SetActiveRecursively(false);
		}
	}
	
	private void EvButtonHelpPressed()
	{
		enabled = true;
		// Stays inactive until the camera again passes 0.9 in Update.
		m_bActive = false;
		_ArrowBack.Enable();
		
		Restart();
	}
	
	IEnumerator WaitSecs(float secs)
	{
		yield return new WaitForSeconds(secs);
	}
	
#endregion
}
