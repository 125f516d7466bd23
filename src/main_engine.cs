/*
 * Runs one archery round from start to end: a scaled menu for picking unlocked levels, a HUD with
 * a shoot button, keyboard or joystick movement, timed animal spawning, and win or lose checks
 * when the arrows run out. OnGUI draws the menu while startMeni is true and pauses time;
 * PokreniIgru loads a level prefab, resumes time and sets the arrow budget. Update spawns animals,
 * fires arrows through a delayed IspaliStrelu, moves the player, and uses a forward raycast that
 * leads to OnEnter and a scene reload. The static fields level, pogodak, score and ispaljenaStrela
 * are shared with code outside this class.
 */
using UnityEngine;

public class main_engine : MonoBehaviour
{
	/// <summary>
	/// Seconds until the next animal spawn; the default of 4 sets the first wait, and Update then
	/// replaces it with a level-based delay after each spawn.
	/// </summary>
	public float vremePojaveZivotinjaSledeci = 4;
	public bool startMeni = true;
	
	//zvuk
	public AudioClip fanfare;
	
	//easyjoy
	public GameObject easyJoy;
	public Vector2 ej;
	public Texture btnArrows;
	public Texture btnLock;
	public Texture btnGameOver;
	public Texture btnNextLevel;
	/// <summary>
	/// Hit counter compared against half the level's arrows at round end; this class only resets it
	/// to 0.
	/// </summary>
	public static int pogodak;
	/// <summary>
	/// Arrow budget at the start of the current level, kept fixed while brojStrela counts down, so
	/// the win threshold does not shrink as arrows are spent.
	/// </summary>
	public int nivoBrojStrela;
	
	public AudioClip zvukMaca;
    public GameObject pojavaZivotinje;
	
	//start
	public Texture pregament;
	
	/// <summary>
	/// Seconds since the last spawn, grown by scaled delta time, so it stands still while the menu
	/// holds Time.timeScale at 0.
	/// </summary>
	public float vremePojaveZivotinja;
	public float animSpeedTranzicija = 0.03f;
	public Texture btnSelect;
	public Texture btnBuy;
	public bool selectMeni;
	
	public Texture _podloga;
	
	public Texture[] levelsMeni;
	/// <summary>
	/// Highest level the menu lets the player pick, loaded from and saved to PlayerPrefs under
	/// "level".
	/// </summary>
	public int otvorenNivo = 1;
	
	public GameObject[] zivotinje;
	
	public Texture btnStart;
	public Texture btnQuit;
	
	/// <summary>
	/// Static, so it keeps its value when ResetujNivo reloads the scene; Start does not reset it.
	/// </summary>
	public static int level = 1;
	public Transform pocetnaPozicija;
	
	public Texture shootButton;
	public AudioClip hurtzvuk;
	public static float score;
	public GUIStyle stil;
	public bool hurt;
	
	public Texture scoreTxt;
	public Texture levelTxt;
	
	public AudioClip zvukStrele;
	/// <summary>
	/// Set when a shot starts and blocks both further shots and movement; this class clears it only
	/// in Start.
	/// </summary>
	public static bool ispaljenaStrela;
    public float animSpeed;

	public Camera glavnaKamera;
	Animator anim;
	/// <summary>
	/// Animator parameter hashes filled in Start, so calls made before Start would use 0.
	/// </summary>
	public int shootBool, takeBool, walkBool, idleBool, moveBool, chargeBool, deadBool;
	 
    /// <summary>
    /// Each flag marks a running animation state, and its timer measures how long it has run;
    /// Update ends shoot and charge after 1.5 seconds.
    /// </summary>
    public bool shootTrg ;
    public float shootTrgTmr ;
	public bool takeTrg;
	public float takeTrgTmr ;
	public bool walkTrg;
	public float walkTrgTmr;
	public bool chargeTrg;
	public float chargeTrgTmr;
	public static float strelaSpeed = 0.2f;

	public GameObject strelaNaJunaku;

	//strela
	public GameObject strela;
    GameObject strelaPojava;
	public float speed ;

	//promena ekrana
	static float native_width, native_height;
	/// <summary>
	/// Ratios of the real screen to the 1280x800 layout, recomputed every OnGUI call so a
	/// resolution change takes effect at once.
	/// </summary>
	static float rx, ry;

	//nivo engine
	public int brojStrela = 10;
	/// <summary>
	/// The level prefab in play, kept so it can be destroyed when the round ends.
	/// </summary>
	GameObject pojavaLevela;
	public Transform pozicijaLevela;


	void Start ()
    {
		// GetInt returns 0 when no value has been saved, so a first run unlocks only level 1.
		if (PlayerPrefs.GetInt("level") < 1) otvorenNivo = 1;else otvorenNivo = PlayerPrefs.GetInt("level");

		speed = 1.3F;
		glavnaKamera.enabled = true;
		anim = gameObject.GetComponent<Animator>();
		// Read again every frame in Update, so this first read only seeds the field.
		ej = easyJoy.GetComponent<EasyJoystick>().JoystickAxis;

		shootBool = Animator.StringToHash("Shoot");
		takeBool = Animator.StringToHash("Take");
		walkBool = Animator.StringToHash("Walk");
		idleBool = Animator.StringToHash("Idle");
		moveBool = Animator.StringToHash("Move");
		chargeBool = Animator.StringToHash("Charge");
		deadBool = Animator.StringToHash("Dead");
		
		// Static fields survive the scene reload done by ResetujNivo, so Start resets score,
		// ispaljenaStrela and strelaSpeed itself.
		startMeni = true;
			
		score = 0;
		ispaljenaStrela = false;
		strelaSpeed = 0.2f;
		animSpeedTranzicija = 0.03f;
		animSpeed = 0;
		shootTrg = 	false;
		shootTrgTmr = 0;
		takeTrg = false;
		takeTrgTmr = 0;
		walkTrg = false;
		walkTrgTmr = 0;
		chargeTrg = false;
		chargeTrgTmr = 0;
		hurt = false;
	}
	
	
	void OnGUI()
	{
		native_width = 1280f; //we are going to work in 1280X800 
		native_height = 800f;
		
		// For example a 1920x1200 screen gives rx = ry = 1.5, so every Rect below, written in
		// 1280x800 units, is stretched to fit.
		rx = Screen.width  / native_width;
		ry = Screen.height / native_height;
		
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(rx, ry, 1f));
		
		GUI.backgroundColor = new Color(0f,0f,0f,0f);// Transparent background


        // Round end: no arrows left while playing; the walk animation runs until a button is
        // pressed.
        if (brojStrela<1 && !startMeni)
        {
		    anim.SetBool(walkBool, true);
            // Integer division: with 11 arrows the bound is 5, so at least 6 hits are needed to
            // advance.
            if ((pogodak>nivoBrojStrela/2))
            {

                if (GUI.Button(new Rect(450, 330, 392, 104), btnNextLevel))
                {
                    gameObject.GetComponent<AudioSource>().PlayOneShot(fanfare);
                    Destroy(pojavaLevela);
                    anim.SetBool(walkBool, false);
                    // otvorenNivo rises in memory here, but PlayerPrefs is written only by the
                    // menu's quit button.
                    level++;
                    if (otvorenNivo < level) otvorenNivo = level;
                    // Level/1.5 is a float, so level 1 gives round(0.67) = 1 and 11 arrows, level
                    // 3 gives 12, level 15 gives 20.
                    brojStrela = 10 + (int)Mathf.Round(level/1.5F);
                    nivoBrojStrela = brojStrela;
                    pogodak = 0;

                    // Same level-to-prefab bands as PokreniIgru: 1-2, 3-6, 7-10, 11-14 and 15.
                    if (level >=1 && level <3)
                    {
                        pojavaLevela = Instantiate(Resources.Load("level_1"),
                        pozicijaLevela.position,
                        pozicijaLevela.rotation) as GameObject;
                    }

                    if (level >= 3 && level < 7)
                    {
                        pojavaLevela = Instantiate(Resources.Load("level_2"),
                        pozicijaLevela.position,
                        pozicijaLevela.rotation) as GameObject;
                    }

                    if (level >= 7 && level < 11)
                    {
                        pojavaLevela = Instantiate(Resources.Load("level_3"),
                        pozicijaLevela.position,
                        pozicijaLevela.rotation) as GameObject;
                    }

                    if( level>=11 && level<=14)
                    {
                        pojavaLevela = Instantiate(Resources.Load("level_4"),
                        pozicijaLevela.position,
                        pozicijaLevela.rotation) as GameObject;
                    }

                    if (level == 15)
                    {
                        pojavaLevela = Instantiate(Resources.Load("level_5"),
                        pozicijaLevela.position,
                        pozicijaLevela.rotation) as GameObject;
                    }
                    
                }
            }

            else
            {
                // Not enough hits: the button destroys the level and returns to the menu, which
                // pauses time again.
                if (GUI.Button(new Rect(450, 330, 392, 104), btnQuit))
                {
                    gameObject.GetComponent<AudioSource>().PlayOneShot(zvukMaca);
                    Destroy(pojavaLevela);
                    anim.SetBool(walkBool, false);
                    // After a failed level, the unlocked level is at least the one just played.
                    if (otvorenNivo < level) otvorenNivo = level;
                    startMeni = true;
                }
            }
        }
		
		if (startMeni)
		{
			// Freezing time also stops the spawn timer and scaled Invoke calls while the menu is
			// open.
			Time.timeScale = 0F;

			GUI.DrawTexture(new Rect(0,0,1280,800), _podloga);
			
			// Start and Select share one rectangle; selectMeni chooses which is drawn, switching
			// between the intro parchment and the level grid.
			if (!selectMeni && GUI.Button(new Rect(0, 0, 392, 104), btnStart))
			{
				gameObject.GetComponent<AudioSource>().PlayOneShot(zvukMaca);
				selectMeni = true;
			}
			
			if (!selectMeni)GUI.DrawTexture(new Rect(460, 160, 650,319), pregament);

			if (selectMeni && GUI.Button(new Rect(0, 0, 392, 104), btnSelect))
			{
				gameObject.GetComponent<AudioSource>().PlayOneShot(zvukMaca);
				selectMeni = false;
			}
			
			if (selectMeni)
			{
                //----------------kolona 1
                
				if (GUI.Button(new Rect(450, 0, 392, 104), levelsMeni[0]) && selectMeni)
				{
					gameObject.GetComponent<AudioSource>().PlayOneShot(zvukMaca);
					level = 1;
					PokreniIgru();
				}
                
                
				
				// Each slot repeats this pattern: if otvorenNivo is below the slot number, draw
				// the image with a lock and accept no click, otherwise a button that sets level
				// and calls PokreniIgru.
				if (otvorenNivo < 2){GUI.DrawTexture(new Rect(450, 105, 392, 104), levelsMeni[1]); GUI.DrawTexture(new Rect(730, 115,77,98), btnLock);}
				else if (GUI.Button(new Rect(450, 105, 392, 104), levelsMeni[1]) && selectMeni)
				{
					gameObject.GetComponent<AudioSource>().PlayOneShot(zvukMaca);
					level = 2;
					PokreniIgru();
				}
				
				if (otvorenNivo < 3){GUI.DrawTexture(new Rect(450, 210, 392, 104), levelsMeni[2]); GUI.DrawTexture(new Rect(730, 220,77,98), btnLock);}
				else if (GUI.Button(new Rect(450, 210, 392, 104), levelsMeni[2]) && selectMeni)
				{
					gameObject.GetComponent<AudioSource>().PlayOneShot(zvukMaca);
					level = 3;
					PokreniIgru();
				}
				
				if (otvorenNivo < 4){GUI.DrawTexture(new Rect(450, 315, 392, 104), levelsMeni[3]); GUI.DrawTexture(new Rect(730, 325,77,98), btnLock);}
				else if (GUI.Button(new Rect(450, 315, 392, 104), levelsMeni[3]) && selectMeni)
				{
					gameObject.GetComponent<AudioSource>().PlayOneShot(zvukMaca);
					level = 4;
					PokreniIgru();
				}
				
				if (otvorenNivo < 5){GUI.DrawTexture(new Rect(450, 420, 392, 104), levelsMeni[4]); GUI.DrawTexture(new Rect(730, 430,77,98), btnLock);}
				else if (GUI.Button(new Rect(450, 420, 392, 104), levelsMeni[4]) && selectMeni)
				{
					gameObject.GetComponent<AudioSource>().PlayOneShot(zvukMaca);
					level = 5;
					PokreniIgru();
				}
				
				if (otvorenNivo < 6){GUI.DrawTexture(new Rect(450, 525, 392, 104), levelsMeni[5]); GUI.DrawTexture(new Rect(730, 535,77,98), btnLock);}
				else if (GUI.Button(new Rect(450, 525, 392, 104), levelsMeni[5]) && selectMeni)
				{
					gameObject.GetComponent<AudioSource>().PlayOneShot(zvukMaca);
					level = 6;
					PokreniIgru();
				}
				
				if (otvorenNivo < 7){GUI.DrawTexture(new Rect(450, 630, 392, 104), levelsMeni[6]); GUI.DrawTexture(new Rect(730, 640,77,98), btnLock);}
				else if (GUI.Button(new Rect(450, 630, 392, 104), levelsMeni[6]) && selectMeni)
				{
					gameObject.GetComponent<AudioSource>().PlayOneShot(zvukMaca);
					level = 7;
					PokreniIgru();
				}

                //kolona 2
				
				if (otvorenNivo < 8){GUI.DrawTexture(new Rect(850, 0, 392, 104), levelsMeni[7]); GUI.DrawTexture(new Rect(1130, 10,77,98), btnLock);}
				else if (GUI.Button(new Rect(850, 0, 392, 104), levelsMeni[7]) && selectMeni)
				{
					gameObject.GetComponent<AudioSource>().PlayOneShot(zvukMaca);
					level = 8;
					PokreniIgru();
				}
				
				if (otvorenNivo < 9){GUI.DrawTexture(new Rect(850, 105, 392, 104), levelsMeni[8]); GUI.DrawTexture(new Rect(1130, 115,77,98), btnLock);}
				else if (GUI.Button(new Rect(850, 105, 392, 104), levelsMeni[8]) && selectMeni)
				{
					gameObject.GetComponent<AudioSource>().PlayOneShot(zvukMaca);
					level = 9;
					PokreniIgru();
				}
				
				if (otvorenNivo < 10){GUI.DrawTexture(new Rect(850, 210, 392, 104), levelsMeni[9]); GUI.DrawTexture(new Rect(1130, 220,77,98), btnLock);}
				else if (GUI.Button(new Rect(850, 210, 392, 104), levelsMeni[9]) && selectMeni)
				{
					gameObject.GetComponent<AudioSource>().PlayOneShot(zvukMaca);
					level = 10;
					PokreniIgru();
				}
				
				if (otvorenNivo < 11){GUI.DrawTexture(new Rect(850, 315, 392, 104), levelsMeni[10]); GUI.DrawTexture(new Rect(1130, 325,77,98), btnLock);}
				else if (GUI.Button(new Rect(850, 315, 392, 104), levelsMeni[10]) && selectMeni)
				{
					gameObject.GetComponent<AudioSource>().PlayOneShot(zvukMaca);
					level = 11;
					PokreniIgru();
				}
				
				if (otvorenNivo < 12){GUI.DrawTexture(new Rect(850, 420, 392, 104), levelsMeni[11]); GUI.DrawTexture(new Rect(1130, 430,77,98), btnLock);}
				else if (GUI.Button(new Rect(850, 420, 392, 104), levelsMeni[11]) && selectMeni)
				{
					gameObject.GetComponent<AudioSource>().PlayOneShot(zvukMaca);
					level = 12;
					PokreniIgru();
				}
				
				if (otvorenNivo < 13){GUI.DrawTexture(new Rect(850, 525, 392, 104), levelsMeni[12]); GUI.DrawTexture(new Rect(1130, 535,77,98), btnLock);}
				else if (GUI.Button(new Rect(850, 525, 392, 104), levelsMeni[12]) && selectMeni)
				{
					gameObject.GetComponent<AudioSource>().PlayOneShot(zvukMaca);
					level = 13;
					PokreniIgru();
				}
				
				if (otvorenNivo < 14){GUI.DrawTexture(new Rect(850, 630, 392, 104), levelsMeni[13]); GUI.DrawTexture(new Rect(1130, 640,77,98), btnLock);}
				else if (GUI.Button(new Rect(850, 630, 392, 104), levelsMeni[13]) && selectMeni)
				{
					gameObject.GetComponent<AudioSource>().PlayOneShot(zvukMaca);
					level = 14;
					PokreniIgru();
				}
				
				
				//-------------kolona 3
				if (otvorenNivo<15){GUI.DrawTexture(new Rect(880, 719, 392, 104), levelsMeni[14]); GUI.DrawTexture(new Rect(1210, 734,44,55), btnLock);}
				else if (GUI.Button(new Rect(850, 684, 392, 104), levelsMeni[14]) && selectMeni)
				{
					gameObject.GetComponent<AudioSource>().PlayOneShot(zvukMaca);
					level = 15;
					PokreniIgru();
				}
			}
			
			if (GUI.Button(new Rect(0, 150, 392, 104), btnBuy))
			{
				gameObject.GetComponent<AudioSource>().PlayOneShot(zvukMaca);
			}
			
            // The only place otvorenNivo is written to PlayerPrefs, just before the application
            // quits.
            if (GUI.Button(new Rect(0, 300, 392, 104), btnQuit))
			{
				gameObject.GetComponent<AudioSource>().PlayOneShot(zvukMaca);
				PlayerPrefs.SetInt("level", otvorenNivo);
				Application.Quit();
			}
		}
		
		else
		{
			GUI.DrawTexture(new Rect(20, 120,311,95), btnArrows);
			GUI.Label(new Rect(300, 120, 311, 95), brojStrela.ToString(), stil);
				
			GUI.DrawTexture(new Rect(20, 10, 392, 104), scoreTxt);
			GUI.Label(new Rect(480, 17, 200, 200), Mathf.Round(score).ToString(), stil);
				
			GUI.DrawTexture(new Rect(1090, 10,140, 167), levelTxt);
			GUI.Label(new Rect(1144, 74, 200, 200), level.ToString(), stil);
			
			// A shot needs arrows left, no shoot animation running and no arrow already in flight;
			// the same conditions guard the keyboard and tap path in Update.
			if (GUI.Button(new Rect(1100, 590,172,174), shootButton) && brojStrela>0 && !shootTrg && !ispaljenaStrela)
			{	 
                ispaljenaStrela = true;
				brojStrela--; 
				anim.SetBool(shootBool, true);
				shootTrg = true;
                // The arrow object appears 0.5 seconds after the shoot animation starts, while the
                // arrow count drops at once.
                Invoke("IspaliStrelu", 0.5F);
            }
		}
	}
    void IspaliStrelu()
    {
        gameObject.GetComponent<AudioSource>().PlayOneShot(zvukStrele);
         
        // Spawned 1.5 units above the player's origin.
        strelaPojava = (GameObject)Instantiate(strela, new Vector3(transform.position.x, transform.position.y+1.5f, transform.position.z), transform.rotation);

        // Replaces the copied player rotation with a fixed world rotation of 90 degrees about Y,
        // so the arrow's facing does not depend on the player's.
        strelaPojava.transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
    }
    void PokreniIgru()
    {
       
		// Needs level already set by the caller; a level outside 1 to 15 matches no band and loads
		// no prefab.
		startMeni = false;

		if (level >=1 && level <3)
		{
			pojavaLevela = Instantiate(Resources.Load("level_1"),
			pozicijaLevela.position,
			pozicijaLevela.rotation) as GameObject;
		}

		if (level >= 3 && level < 7)
		{
			pojavaLevela = Instantiate(Resources.Load("level_2"),
			pozicijaLevela.position,
			pozicijaLevela.rotation) as GameObject;
		}

		if (level >= 7 && level < 11)
		{
			pojavaLevela = Instantiate(Resources.Load("level_3"),
			pozicijaLevela.position,
			pozicijaLevela.rotation) as GameObject;
		}

		if( level>=11 && level<=14)
		{
			pojavaLevela = Instantiate(Resources.Load("level_4"),
			pozicijaLevela.position,
			pozicijaLevela.rotation) as GameObject;
		}

		if (level == 15)
		{
			pojavaLevela = Instantiate(Resources.Load("level_5"),
			pozicijaLevela.position,
			pozicijaLevela.rotation) as GameObject;
		}

		
		// Resumes time that the menu set to 0, which restarts the spawn timer and movement.
		Time.timeScale = 1F;
		
		brojStrela = 10 + (int)Mathf.Round(level/1.5F);
		nivoBrojStrela = brojStrela;
		pogodak = 0;
		
		anim.SetBool(walkBool, false);
		// Arrow budget, win threshold and hit count are reset together so the OnGUI round-end
		// check starts fresh.
		AdmobAd.Instance().LoadInterstitialAd();
    }
	
	void Update ()
	{		
        Debug.Log(ej.x);
		// Refreshes the joystick axis each frame from the EasyJoystick component.
		ej = easyJoy.GetComponent<EasyJoystick>().JoystickAxis;
		// strelaSpeed grows with the level, from about 0.13 at level 1 to 0.6 at level 15, and
		// replaces the value Start sets.
		strelaSpeed = 0.1F + (level/30F);

        /////-------zivotinje
        vremePojaveZivotinja+=Time.deltaTime;
        if(vremePojaveZivotinja>vremePojaveZivotinjaSledeci)
        {
            vremePojaveZivotinja = 0;
            // Integer division: level 1 gives 10 plus 0 or 1 seconds, level 15 gives 5 plus 0 or
            // 1, since the int Random.Range excludes its upper bound.
            vremePojaveZivotinjaSledeci = 10 - (level / 3) + Random.Range(0, 2);

            // Level/2 is integer division before the float store, so levels 1 to 3 give a bound of
            // 1 (after clamping), and 12 and up give 6.
            float vrstaZivotinje = level / 2;
            if (vrstaZivotinje < 1) vrstaZivotinje = 1;if (vrstaZivotinje > 6) vrstaZivotinje = 6;
            // The bound is a float, so Random.Range returns a float and, once rounded, any prefab
            // from "1" up to the bound can appear. When the bound is 1 the result is always 1.
            vrstaZivotinje = Mathf.Round(Random.Range(1, vrstaZivotinje));

            // The timer still resets with no arrows left, but nothing spawns. X offset is -15 to
            // 14 and Z offset 14 to 27, both int ranges excluding the top.
            if (brojStrela >0)
                pojavaZivotinje = Instantiate(Resources.Load(vrstaZivotinje.ToString()),
                        new Vector3(pocetnaPozicija.position.x + Random.Range(-15, 15), 4, pocetnaPozicija.position.z +Random.Range(14,28)),
                        Quaternion.Euler(0,180,0)) as GameObject;
			
        }

        //-----------kolizija
        //---------nisna
        RaycastHit hit;

        // Only a collider within 1 unit straight ahead of the player counts as contact.
        if (Physics.Raycast(transform.position, transform.forward, out hit, 1F))
        {
            OnEnter(hit.collider);
        }

        // Second firing path with the same guards as the HUD button; holding space fires again as
        // soon as the guards clear.
        if (( Input.GetKey("space") || Joystick.tapCount > 1) && !ispaljenaStrela)
		{
			if (!shootTrg && brojStrela > 0)
			{
				ispaljenaStrela = true;
				brojStrela--;
				anim.SetBool(shootBool, true);
				shootTrg = true;
                Invoke("IspaliStrelu", 0.5F);
			}
		}
		
        // Movement is blocked while an arrow is in flight.
        if (!ispaljenaStrela)
        {
            if (Input.GetKey("a") || Joystick.position.x<0)
            {
				Debug.Log("sdsd");
                transform.Translate(Vector3.left*speed*Time.deltaTime);
                anim.SetFloat(moveBool, animSpeed);
				// Each pressed direction adds 0.03 per frame, so a diagonal ramps the blend twice
				// as fast; the clamp below keeps it in 0 to 1.
				animSpeed += animSpeedTranzicija;
             }
			
            if (Input.GetKey("d") || Joystick.position.x > 0)
            {
                transform.Translate(Vector3.left*-speed*Time.deltaTime);
                anim.SetFloat(moveBool, animSpeed);
				animSpeed += animSpeedTranzicija;
			}
			
            if (Input.GetKey("w") || Joystick.position.y > 0)
            {
                transform.Translate(Vector3.forward*speed*Time.deltaTime);
                anim.SetFloat(moveBool, animSpeed);
				animSpeed += animSpeedTranzicija;
			}
			
            if (Input.GetKey("s") || Joystick.position.y < 0)
            {
                transform.Translate(Vector3.forward*-speed*Time.deltaTime);
                anim.SetFloat(moveBool, animSpeed);
				animSpeed += animSpeedTranzicija;
			}
			
			// With no key held the blend value falls by the same step toward idle.
			if (!Input.anyKey)
			{
				anim.SetFloat(moveBool, animSpeed);
				animSpeed -= animSpeedTranzicija;
			}
        }
		
		if (animSpeed>1)animSpeed = 1;
		if (animSpeed < 0) animSpeed = 0;
		
		//---timer
		if (shootTrg)
		{
			// First block ends the shoot state after 1.5 seconds without starting a charge.
			shootTrgTmr +=Time.deltaTime;
			if (shootTrgTmr>1.5F)
			{
				shootTrg = false;
				shootTrgTmr = 0;
				anim.SetBool(shootBool, false);				
			}
		}
		
		// Adds delta time again in the same frame, so while shootTrg holds the timer grows twice
		// per frame; charge starts only when this second addition is the one that passes 1.5.
		if (shootTrg)
		{
			shootTrgTmr +=Time.deltaTime;
			if (shootTrgTmr>1.5F)
			{
				shootTrg = false;
				shootTrgTmr = 0;
				anim.SetBool(shootBool, false);
				
				chargeTrg = true;
				anim.SetBool(chargeBool, true);		
			}
		}
		
		// Charge ends by the same 1.5-second rule.
		if (chargeTrg)
		{
			chargeTrgTmr +=Time.deltaTime;
			if (chargeTrgTmr>1.5F)
			{
				chargeTrg = false;
				chargeTrgTmr = 0;
				anim.SetBool(chargeBool, false);				
			}
		}
		
	}

    void ResetujNivo()
    {
		// Reloading the scene runs Start again, so the menu reopens with statics such as level
		// unchanged.
		Application.LoadLevel(Application.loadedLevel);
    }
	
    void OnEnter(Collider collision)
    {	
		
        // hurt is never cleared here, so only the first animal contact counts until the scene
        // reloads and Start clears it.
        if (collision.gameObject.tag == "animal" && !hurt)
        {
			gameObject.GetComponent<AudioSource>().PlayOneShot(hurtzvuk);
			
			anim.SetBool(deadBool,true);
			AdmobAd.Instance().LoadInterstitialAd();
			
			// The scene reload waits 4 seconds of scaled time, letting the death animation play.
			Invoke("ResetujNivo", 4F);
			hurt = true;
        }
		
    }
}
