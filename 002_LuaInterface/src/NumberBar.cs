/*
 * A numeric stepper made of a label and add and reduce buttons. A press steps the value by one and
 * starts a hold state. Update then repeats steps while the button stays down. Every computed value
 * goes through SetValue, which clamps it to the current range, writes the label and enables or
 * disables each button at the limits.
 */
using UnityEngine;


public class NumberBar : MonoBehaviour {
	enum NBarState
	{
		STATE_INCREASE,			//增加
		STATE_REDUCE,			//减少
		STATE_NONE,
	}

	/// <summary>
	/// The threshold used in Update is MAX_TIME * 0.75, that is 1.5 seconds of holding.
	/// </summary>
	const int MAX_TIME = 2;			//按住多久开始计算数值
	private UILabel m_LabInput;		//数值

	private int m_MaxValue = 999;		//最大值
	private int m_MinValue = 1;			//最小值
	
	private NBarState m_CurState = NBarState.STATE_NONE;		//当前状态
	private float m_DeltaTime;		//按压了多长时间
	private float m_CurrentVelocity = 1;		//按压每秒速度
	private float m_TempTime;		//计算间隔时间
	
	// Use this for initialization
	void Awake ()
	{
		m_LabInput = transform.FindChild( "LabInput" ).GetComponent<UILabel>();
		
		//添加点击事件
		UIEventListener.Get(transform.FindChild( "BtnAdd" ).gameObject).onPress = ClickBtnAdd;
		UIEventListener.Get(transform.FindChild( "BtnReduce" ).gameObject).onPress = ClickBtnReduce;
		
		//设置默认值
		SetValue( m_MinValue );
	}
	
	void Start () {
	}


	void ClickBtnReduce(GameObject go, bool state)
	{
		//内容为空时
		m_LabInput.text = m_LabInput.text == string.Empty ? m_MinValue.ToString() : m_LabInput.text;
		
		if( state )
		{
			// This step is not clamped here; Update's SetValue call clamps it on the next frame.
			m_LabInput.text = (int.Parse( m_LabInput.text ) - 1).ToString();
		}
		
		//状态设置
		m_DeltaTime = 0;
		m_TempTime = 0;
		// A zero velocity restarts the SmoothDamp ramp for every new press.
		m_CurrentVelocity = 0;
		m_CurState = state == true ? NBarState.STATE_REDUCE : NBarState.STATE_NONE;
	}

	void ClickBtnAdd(GameObject go, bool state)
	{
		//内容为空时
		m_LabInput.text = m_LabInput.text == string.Empty ? m_MinValue.ToString() : m_LabInput.text;
		
		if( state )
		{
			m_LabInput.text = (int.Parse( m_LabInput.text ) + 1).ToString();
		}
		
		//状态设置
		m_DeltaTime = 0;
		m_TempTime = 0;
		m_CurrentVelocity = 0;
		m_CurState = state == true ? NBarState.STATE_INCREASE : NBarState.STATE_NONE;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if( m_CurState != NBarState.STATE_NONE )
		{
			m_TempTime += Time.deltaTime;
			m_DeltaTime += Time.deltaTime;
			
			int curNum = int.Parse( m_LabInput.text );
			if( m_DeltaTime > MAX_TIME * 0.75 )
			{
				// The rounded SmoothDamp result is added each frame. Because m_CurrentVelocity
				// carries over between frames, the step can grow the longer the button is held.
				int velocity = Mathf.RoundToInt(Mathf.SmoothDamp( 1, 99, ref m_CurrentVelocity, MAX_TIME ));
				
				if( m_CurState == NBarState.STATE_INCREASE )
				{
					curNum += velocity;
				}
				else if( m_CurState == NBarState.STATE_REDUCE )
				{
					curNum -= velocity;
				}
			}
			else if( m_TempTime > 0.3 )
			{
				// Subtracting 0.3 instead of resetting keeps the overshoot: at 0.35 seconds, 0.05
				// carries into the next interval.
				m_TempTime -= 0.3f;
				int velocity = m_CurState == NBarState.STATE_INCREASE ? 1 : -1;
				
				curNum += velocity;
			}
			
			//重新赋值
			SetValue( curNum );
		}
	}
	
	public void InputOnChange()
	{
		//为空时禁用减按钮
		if( string.IsNullOrEmpty( m_LabInput.text ) )
		{
			transform.FindChild( "BtnReduce" ).GetComponent<UIButton>().enabled = false;
			transform.FindChild( "BtnReduce" ).GetComponent<UIButton>().SetState( UIButtonColor.State.Disabled, true );
			return ;
		}
		// Non-numeric text makes int.Parse throw.
		int value = int.Parse( m_LabInput.text );
		SetValue( value );
	}
	
	//设置范围
	public void SetRange( int minValue, int maxValue, int defaultValue )
	{
		// The new bounds take effect at the next SetValue call; the shown value is not re-clamped
		// here.
		m_MinValue = minValue;
		m_MaxValue = maxValue;
	}
	
	public void SetMax( int maxValue )
	{
		SetRange( m_MinValue, maxValue, m_MinValue );
	}
	
	public void SetValue( int value, int maxValue = int.MaxValue, int minValue = int.MinValue)
	{
		// int.MinValue and int.MaxValue serve as markers meaning "keep the current bound".
		if( minValue != int.MinValue )
		{
			m_MinValue = minValue;
		}
		if( maxValue != int.MaxValue )
		{
			m_MaxValue = maxValue;
		}
		
		// The maximum is applied first and the minimum last, so if min exceeds max the minimum
		// wins. With min 5, max 3 and value 10, the value becomes 3 and then 5.
		value = Mathf.Min( m_MaxValue, value );
		value = Mathf.Max( m_MinValue, value );
		
		// When min equals max, both buttons end up disabled.
		if( value >= m_MaxValue )
		{
			transform.FindChild( "BtnAdd" ).GetComponent<UIButton>().enabled = false;
			transform.FindChild( "BtnAdd" ).GetComponent<UIButton>().SetState( UIButtonColor.State.Disabled, true );
		}
		else
		{
			transform.FindChild( "BtnAdd" ).GetComponent<UIButton>().enabled = true;
			transform.FindChild( "BtnAdd" ).GetComponent<UIButton>().SetState( UIButtonColor.State.Normal, true );
		}

		if( value <= m_MinValue )
		{
			transform.FindChild( "BtnReduce" ).GetComponent<UIButton>().enabled = false;
			transform.FindChild( "BtnReduce" ).GetComponent<UIButton>().SetState( UIButtonColor.State.Disabled, true );
			
		}
		else
		{
			transform.FindChild( "BtnReduce" ).GetComponent<UIButton>().enabled = true;
			transform.FindChild( "BtnReduce" ).GetComponent<UIButton>().SetState( UIButtonColor.State.Normal, true );
		}
		
		m_LabInput.text = value.ToString();
	}
	
	public int GetValue()
	{
		return int.Parse( m_LabInput.text );
	}
}
