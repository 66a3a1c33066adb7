using UnityEngine;

/// <summary>
/// A tower's shot: flies to its target and hits it there; when the target is gone it vanishes.
/// </summary>
public class TowerProjectileScript : MonoBehaviour
{
    public Tower selfTower;
    public GameObject hitEffectPrefab;

    private TowerProjectile selfProjectile;
    private Transform target;

    public void SetTarget(Transform enemy)
    {
        target = enemy;
        // AllProjectiles lines up with AllTowers, so the tower's type is the entry's index.
        selfProjectile = FindObjectOfType<GameControllerScript>().AllProjectiles[selfTower.type];
        GetComponent<SpriteRenderer>().sprite = selfProjectile.Spr;
    }

    void Update()
    {
        if (target == null)
        {
            Destroy(gameObject);
            return;
        }
        // speed is in units a second; the shot hits once a frame's flight reaches the target.
        if (Vector3.Distance(transform.position, target.position) > selfProjectile.speed * Time.deltaTime)
        {
            transform.Translate((target.position - transform.position).normalized * Time.deltaTime * selfProjectile.speed);
            return;
        }
        Hit(target.GetComponent<EnemyScript>());
    }

    private void Hit(EnemyScript enemy)
    {
        switch ((projectileType)selfTower.type)
        {
            case projectileType.chiller:
                enemy.TakeDamage(selfTower.damage);
                enemy.StartSlow(1f, 0.5f);
                break;
            case projectileType.rockey:
            case projectileType.artillery:
                enemy.AOEDamage(1f, selfTower.damage);
                break;
            default:
                enemy.TakeDamage(selfTower.damage);
                break;
        }
        GameObject effect = Instantiate(hitEffectPrefab);
        effect.GetComponent<EffectScript>().duration = 0.5f;
        effect.GetComponent<SpriteRenderer>().sprite = selfProjectile.hitEffect;
        effect.transform.position = transform.position;
        Destroy(gameObject);
    }
}
