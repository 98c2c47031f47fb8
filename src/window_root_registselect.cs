/*
 * Runs a year-and-month picker dialog and forwards its yes and no buttons to a target by
 * SendMessage. Start sets the range to 1900 through the current year and months 1 to 12, then sets
 * the starting values to 1990 and the current month. Each arrow button has a press handler and a
 * release handler. Press stores a button code in bono and the start time. If the button is held
 * past longPressTime, Update repeats that step every 0.1 s; otherwise release applies a single
 * step. In the current year, the month is capped at the current month minus one (at least 1), and
 * arrows are disabled at their bounds.
 */
using UnityEngine;

public class window_root_registselect : MonoBehaviour {

	/// <summary>
	/// The object that receives m_MethodNameYes or m_MethodNameNo when the buttons are clicked.
	/// </summary>
	[SerializeField]
	public GameObject		m_Target = null;
	[SerializeField]
	public string			m_MethodNameYes = null;
	[SerializeField]
	public string			m_MethodNameNo	= null;

	[SerializeField] public UILabel			m_selectedYear	= null;
	[SerializeField] public UILabel			m_selectedMonth	= null;
	[SerializeField] public UIButton		m_upYear		= null;
	[SerializeField] public UIButton		m_downYear		= null;
	[SerializeField] public UIButton		m_upMonth		= null;
	[SerializeField] public UIButton		m_downMonth		= null;
	/// <summary>
	/// Start overwrites these inspector values.
	/// </summary>
	public int	maxYear		 = 0;
	public int	minYear		 = 0;
	public int	maxMonth	 = 0;
	public int	minMonth	 = 0;

	public void OnClickYES()
	{
		if (m_Target != null && m_MethodNameYes != null) m_Target.SendMessage(m_MethodNameYes);
	}

	public void OnClickNO()
	{
		if (m_Target != null && m_MethodNameNo != null) m_Target.SendMessage(m_MethodNameNo);
	}

	void Start ()
	{
		maxYear		 = System.DateTime.Now.Year;
		minYear		 = 1900;
		maxMonth	 = 12;
		minMonth	 = 1;
		Year		 = 1990;
		Month		 = System.DateTime.Now.Month;
	}

	private	float	pressStartTime = 0;
	private bool	isClick			= false;
	private bool	isLongPress		= false;
	/// <summary>
	/// A negative value turns off the repeat, because Update requires 0 &lt;= longPressTime.
	/// </summary>
	public	float	longPressTime	= 0.5f;

	/// <summary>
	/// -1 means no button is held; 0 is year up, 1 year down, 2 month up and 3 month down, set by
	/// the OnPress handlers.
	/// </summary>
	private int		bono			= -1;

	private int		y = 0;
	private int		m = 0;

	public int Year
	{
		get
		{
			return y;
		}
		// Only stores the value and updates the label; unlike Month, it does not clamp.
		set
		{
			y = value;
			m_selectedYear.text = "" + y;
		}
	}

	public int Month
	{
		get
		{
			return m;
		}
		set
		{
			m = value;
			// Clamps to 1..12 and disables the arrow at that bound; for example, 0 becomes 1 and
			// the down arrow is disabled.
			if (m <= minMonth)
			{
				m = minMonth;
				m_downMonth.isEnabled = false;
			}
			if (m >= maxMonth)
			{
				m = maxMonth;
				m_upMonth.isEnabled = false;
			}
			m_selectedMonth.text = "" + m;
		}
	}

	void Update ()
	{
		// Once the button is held longer than longPressTime, repeating starts. The timer is reset
		// so that the first repeat comes 0.1 s later.
		if ( 0 <= longPressTime && isClick && !isLongPress && Time.time - pressStartTime > longPressTime)
		{
			pressStartTime = Time.time;	
			isLongPress = true;
		}

		// With longPressTime 0.5, a one-second hold steps at about 0.6, 0.7, 0.8, 0.9 and 1.0
		// seconds.
		if (isLongPress && Time.time - pressStartTime > 0.1)
		{
			switch (bono)
			{
				case 0:
					y++;
					if (y >= maxYear)
					{
						y = maxYear;
						m_upYear.isEnabled  = false;
						// In the max year, the month is capped at the current month minus one. For
						// example, in March a month of 5 becomes 2; in January the result is 0,
						// which is raised to 1 with the down arrow disabled.
						if (m >= System.DateTime.Now.Month - 1)
						{
							m = System.DateTime.Now.Month - 1;
							if (m < 1)
							{
								m = 1;
								m_downMonth.isEnabled  = false;								
							}
							m_upMonth.isEnabled  = false;							
							m_selectedMonth.text = "" + m;				
						}
					}
					if (y == maxYear)
					{
						if (m >= System.DateTime.Now.Month-1)
						{
							m = System.DateTime.Now.Month-1;
							if (m < 1)
							{
								m = 1;
								m_downMonth.isEnabled  = false;
							}
							m_upMonth.isEnabled  = false;
							m_selectedMonth.text = "" + m;				
						}
					}
					else
					{
						if (m < maxMonth)
						{
							m_upMonth.isEnabled  = true;
						}
					}
					m_downYear.isEnabled = true;
					m_selectedYear.text  = "" + y;
					// The sound plays only while the arrow is still enabled, so repeats at the
					// bound are silent.
					if (m_upYear.isEnabled) SEADMan.Play("sys_choice", 0, SEADMan.soundType.ETC);
					break;
				case 1:
					y--;
					if (y <= minYear)
					{
						y = minYear;
						m_downYear.isEnabled  = false;						
					}
					if (y == maxYear)
					{
					}
					else
					{
						// Outside the max year, the month may rise again if it is below 12.
						if (m < maxMonth)
						{
							m_upMonth.isEnabled  = true;
						}
					}
					m_upYear.isEnabled   = true;
					m_selectedYear.text  = "" + y;
					if (m_downYear.isEnabled) SEADMan.Play("sys_choice", 0, SEADMan.soundType.ETC);
					break;
				case 2:
					m++;
					// The month ceiling is the current month minus one in the max year, and 12 in
					// any other year.
					if (y >= maxYear)
					{
						if (m >= System.DateTime.Now.Month-1)
						{
							m = System.DateTime.Now.Month-1;
							if (m < 1)
							{
								m = 1;
								m_downMonth.isEnabled  = false;
							}
							m_upMonth.isEnabled  = false;
						}
					}
					else
					{
						if (m >= maxMonth)
						{
							m = maxMonth;
							m_upMonth.isEnabled  = false;
						}
					}
					m_downMonth.isEnabled = true;
					m_selectedMonth.text = "" + m;				
					if (m_upMonth.isEnabled) SEADMan.Play("sys_choice", 0, SEADMan.soundType.ETC);
					break;
				case 3:
					m--;
					if (m <= minMonth)
					{
						m = minMonth;
						m_downMonth.isEnabled  = false;
					}
					m_upMonth.isEnabled   = true;
					m_selectedMonth.text  = "" + m;				
					if (m_downMonth.isEnabled) SEADMan.Play("sys_choice", 0, SEADMan.soundType.ETC);
					break;
			}
			pressStartTime = Time.time;
		}
	}


	public void OnPressUpYear()
	{
		bono				= 0;
		pressStartTime		= Time.time;	
		isClick				= true;
	}

	public void OnReleaseUpYear()
	{
		// A single step is applied only if the repeat never started, because Update has already
		// stepped during a long press; unlike a repeat, this always plays the sound.
		if (!isLongPress)
		{
			y++;
			if (y >= maxYear)
			{
				y = maxYear;
				m_upYear.isEnabled  = false;
			}
			if (y == maxYear)
			{
				if (m >= System.DateTime.Now.Month-1)
				{
					m = System.DateTime.Now.Month-1;
					if (m < 1)
					{
						m = 1;
						m_downMonth.isEnabled  = false;
					}
					m_upMonth.isEnabled  = false;
					m_selectedMonth.text = "" + m;				
				}
			}
			else
			{
				if (m < maxMonth)
				{
					m_upMonth.isEnabled  = true;
				}
			}
			m_downYear.isEnabled = true;
			m_selectedYear.text  = "" + y;
			SEADMan.Play("sys_choice", 0, SEADMan.soundType.ETC);
		}
		// Resetting all three fields stops Update from stepping after release.
		isLongPress		= false;
		isClick			= false;
		bono			= -1;
	}

	public void OnPressDownYear()
	{
		bono				= 1;
		pressStartTime		= Time.time;	
		isClick				= true;
	}

	public void OnReleaseDownYear()
	{
		// Lowers the year by one down to 1900, then re-enables the up-year arrow.
		if (!isLongPress)
		{
			y--;
			if (y <= minYear)
			{
				y = minYear;
				m_downYear.isEnabled  = false;								
			}
			if (y == maxYear)
			{
			}
			else
			{
				if (m < maxMonth)
				{
					m_upMonth.isEnabled  = true;
				}
			}
			m_upYear.isEnabled   = true;
			m_selectedYear.text  = "" + y;
			SEADMan.Play("sys_choice", 0, SEADMan.soundType.ETC);
		}
		isLongPress		= false;
		isClick			= false;
		bono			= -1;
	}

	public void OnPressUpMonth()
	{
		bono				= 2;
		pressStartTime		= Time.time;	
		isClick				= true;
	}

	public void OnReleaseUpMonth()
	{
		// Same month limits as case 2 in Update.
		if (!isLongPress)
		{
			m++;
			if (y >= maxYear)
			{
				if (m >= System.DateTime.Now.Month-1)
				{
					m = System.DateTime.Now.Month-1;
					if (m < 1)
					{
						m = 1;
						m_downMonth.isEnabled  = false;
					}
					m_upMonth.isEnabled  = false;
				}
			}
			else
			{
				if (m >= maxMonth)
				{
					m = maxMonth;
					m_upMonth.isEnabled  = false;
				}
			}
			m_downMonth.isEnabled = true;
			m_selectedMonth.text  = "" + m;				
			SEADMan.Play("sys_choice", 0, SEADMan.soundType.ETC);
		}
		isLongPress		= false;
		isClick			= false;
		bono			= -1;
	}

	public void OnPressDownMonth()
	{
		bono				= 3;
		pressStartTime		= Time.time;	
		isClick				= true;
	}

	public void OnReleaseDownMonth()
	{
		// Lowers the month by one down to 1, then re-enables the up-month arrow.
		if (!isLongPress)
		{
			m--;
			if (m <= minMonth)
			{
				m = minMonth;
				m_downMonth.isEnabled  = false;
			}
			m_upMonth.isEnabled   = true;
			m_selectedMonth.text  = "" + m;				
			SEADMan.Play("sys_choice", 0, SEADMan.soundType.ETC);
		}
		isLongPress		= false;
		isClick			= false;
		bono			= -1;
	}
}
