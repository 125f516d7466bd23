/*
 * Drives a wandering animal. Update adds frame time to a timer and, once it passes 5 seconds,
 * rolls a behaviour that OdradiAnimaciju turns into an animation and a forward speed, which Update
 * applies every frame. Pogodjen handles a hit, scoring it on main_engine and then killing or
 * stunning the animal.
 */
using UnityEngine;

public class AnimalAI : MonoBehaviour
{
    public bool idlePhase = true;
    public float vremeNaKojeOdabira = 5;
    public int hp;
    public bool kreceDaHoda;
    public bool vremeNaKojeHoda;
    public float vremeNaKojeHodaTimer;
    public float speed;
    public int izaberiStaRadi;
    private float slucajanBroj;
    public bool pogodjen;

    void Start()
    {
        // At 5, the first frame with nonzero deltaTime already passes the check, so a behaviour is
        // chosen at once.
        vremeNaKojeOdabira = 5;
    }

    // Update is called once per frame
    void Update()
    {
        vremeNaKojeOdabira += Time.deltaTime;
        if (vremeNaKojeOdabira > 5)
        {
            slucajanBroj = Random.Range(0, 10f);
            // On a roll from 0 to 10, below 5 gives 0 (about half), 5 up to 8 gives 1, and 8 or
            // more gives 2.
            if (slucajanBroj >= 0 && slucajanBroj < 5) izaberiStaRadi = 0;
            if (slucajanBroj >= 5 && slucajanBroj < 8) izaberiStaRadi = 1;
            if (slucajanBroj >= 8 && slucajanBroj <= 10) izaberiStaRadi = 2;
            OdradiAnimaciju();
            vremeNaKojeOdabira = 0;
        }
        transform.Translate(Vector3.forward * speed * Time.deltaTime);
    }

    public void Pogodjen()
    {
        // A dead animal stays until its delayed Destroy; further hits on it count for nothing.
        if (hp <= 0) return;
        hp--;
        main_engine.score += 100;
        main_engine.pogodak += 1;
        if (hp <= 0)
        {
            GetComponent<Animation>().Play("death");
            Destroy(gameObject, 4);
            speed = 0;
            // The next pick is now 5 s away, after the 4 s Destroy, so no new animation replaces
            // death.
            vremeNaKojeOdabira = 0;
        }
        else
        {
            GetComponent<Animation>().Play("getHit");
            pogodjen = true;
            // Setting 3.5 makes the next pick come about 1.5 s after the hit.
            vremeNaKojeOdabira = 3.5f;
        }
    }

    void OdradiAnimaciju()
    {
        // Nothing here clears pogodjen, so an animal that has been hit only ever idles in place.
        if (pogodjen)
        {
            GetComponent<Animation>().Play("idle1");
            speed = 0;
        }
        else
        {
            if (izaberiStaRadi == 0)
            {
                if (Random.Range(0, 10f) <= 8)
                {
                    GetComponent<Animation>().Play("idle1");
                }
                else
                {
                    GetComponent<Animation>().Play("idle2");
                }
                speed = 0;
            }
            if (izaberiStaRadi == 1)
            {
                GetComponent<Animation>().Play("littleMove");
                speed = 1.5f;
            }
            if (izaberiStaRadi == 2)
            {
                GetComponent<Animation>().Play("run");
                speed = 3f;
            }
        }
    }
}
