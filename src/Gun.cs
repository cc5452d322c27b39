/*
 * Handles firing and reloading for the locally owned gun. Loaded and spare ammo are static, so
 * every Gun in this process shares one pair of counters, shown as "loaded / spare" each frame. A
 * left click spends one loaded round and spawns a bullet on this client only, and R starts a
 * coroutine that blocks input for reloadTime and then refills from the spare count.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using Unity.Netcode;
public class Gun : NetworkBehaviour
{
   [SerializeField] private Transform bulletSpawnPoin;
   [SerializeField] private Transform bulletSpawnPoin2;
   [SerializeField] private GameObject bulletPrefab;
   [SerializeField] private GameObject bulletPrefab2;
   [SerializeField] private float bulletSpeed = 20f;
   public static int numBullet = 35;
   private int Maxnumbullet = 35;
   [SerializeField] public TextMeshProUGUI textAmmo;
   public static int MagazineBullet = 50;
   private int need;
   private float reloadTime = 1f;
   private bool isReloading;
   private AudioSource audioSource;
   public AudioClip ShootSound;
   public AudioClip ReloadbulletSound;
   public AudioClip OutofammoSound;

   void Start()
   {
      audioSource = GetComponent<AudioSource>();
   }
   void Update()
   {
      // Only the owner's gun reads this client's input.
      if (!IsOwner) return;
      textAmmo.text = numBullet.ToString() + " / " + MagazineBullet.ToString();
      // While the reload coroutine waits, clicks and R presses are ignored.
      if(isReloading){
         return;
      }
      
      if (Input.GetKeyDown(KeyCode.Mouse0))
         {
            if(numBullet >= 1){
               numBullet -= 1;
               ShootLocally();
            }else{
               audioSource.PlayOneShot(OutofammoSound);
            }
         }
         else if (Input.GetKeyDown("r"))
         {
            Reload();
         }
      }
      
      //Shoot RPC
      [ServerRpc]
      private void ShootServerRpc(){
         GameObject bullet = Instantiate(bulletPrefab, bulletSpawnPoin.position, bulletSpawnPoin.rotation);
         bullet.GetComponent<Rigidbody>().velocity = bulletSpawnPoin.forward * bulletSpeed;
         bullet.GetComponent<NetworkObject>().Spawn();
         audioSource.PlayOneShot(ShootSound);
      }
   
   private void ShootLocally()
   {
      GameObject bullet = Instantiate(bulletPrefab, bulletSpawnPoin.position, bulletSpawnPoin.rotation);
      bullet.GetComponent<Rigidbody>().velocity = bulletSpawnPoin.forward * bulletSpeed;
      audioSource.PlayOneShot(ShootSound);

   }

   public void Reload()
   {
      StartCoroutine(ReloadBullet());
   }
   public IEnumerator ReloadBullet()
   {
      // The reload sound plays even when the check below fails, as with a full magazine or no
      // spare rounds.
      audioSource.PlayOneShot(ReloadbulletSound);
      if(MagazineBullet >= 1 && numBullet < Maxnumbullet){
         isReloading = true;
         Debug.Log("Reloading...");
         yield return new WaitForSeconds(reloadTime);
         // need is measured after the wait: 10 loaded and 50 spare gives need 25, leaving 35
         // loaded and 25 spare.
         need = Maxnumbullet - numBullet;
         isReloading = false;
         
         // When spares fall short, all of them go in: 10 loaded and 5 spare gives 15 loaded and 0
         // spare.
         if( need > MagazineBullet){
            numBullet = numBullet + MagazineBullet;
            MagazineBullet = 0;
         }else{
            MagazineBullet = MagazineBullet- need;
            numBullet = Maxnumbullet;
         }
      }

   
      
   }
}
