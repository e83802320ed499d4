// Part of the player: the battle field as text, shown after the UI: each turret (its id, name,
// cell and health; a buff from a psycho aura), each enemy (its id, name, type, place, lane and
// health; slowed or stunned), each energy ball (its energy and where to tap it) and the turret
// buttons (price, and grey while the energy is short of it).
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    static class Field
    {
        static string N(float f) { return f.ToString("0.##", CultureInfo.InvariantCulture); }

        static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }

        public static string Describe()
        {
            var sb = new StringBuilder();
            GameObject db = GameObject.FindGameObjectWithTag("DataBase");
            DBUnits units = db != null ? db.GetComponent<DBUnits>() : null;
            if (units == null) return string.Empty;

            foreach (Transform button in Get<GameObject>(units, "canvasButtonsSet").transform)
            {
                var action = button.GetComponent<ButtonAction>();
                if (action == null) continue;
                Turret t = Get<Turret>(action, "turret");
                bool grey = Get<Image>(action, "pic").color == Color.gray;
                sb.Append("button turret ").Append(t.ID).Append(' ').Append(t.name).Append(": price ").Append(t.price)
                  .Append(grey ? ", grey" : string.Empty).Append(Get<GameObject>(action, "border").activeSelf ? ", chosen" : string.Empty).AppendLine();
            }

            foreach (BaseUnit unit in units.UnitsDB.ToArray())
            {
                if (unit.unitObj == null) continue;
                Vector3 p = unit.unitObj.transform.position;
                if (unit is Turret turret)
                {
                    var tc = turret.unitObj.GetComponent<TurretController>();
                    float buff = tc != null ? Get<float>(tc, "buffDamage") : 0f;
                    sb.Append("turret ").Append(turret.ID).Append(' ').Append(turret.name).Append(" (").Append(turret.type)
                      .Append(") cell ").Append(N(p.x)).Append(' ').Append(N(p.z)).Append(" health ").Append(N(turret.unitHP));
                    if (buff > 0f) sb.Append(" buffed +").Append(N(buff)).Append(" damage");
                    sb.AppendLine();
                }
                else if (unit is Enemy enemy)
                {
                    sb.Append("enemy ").Append(enemy.ID).Append(' ').Append(enemy.name).Append(" (").Append(enemy.type)
                      .Append(") at ").Append(N(p.x)).Append(' ').Append(N(p.z)).Append(" lane ").Append(Mathf.RoundToInt(p.z))
                      .Append(" health ").Append(N(enemy.unitHP));
                    if (enemy.unitObj.tag == "shadow") sb.Append(" hidden");
                    if (enemy.slowed) sb.Append(" slowed");
                    if (enemy.bashed) sb.Append(" stunned");
                    sb.AppendLine();
                }
            }

            Camera cam = Camera.main;
            foreach (EnergyBall ball in Object.FindObjectsOfType<EnergyBall>())
            {
                TurretController generator = Get<TurretController>(ball, "myGenerator");
                sb.Append("energy ball");
                if (generator != null) sb.Append(' ').Append(N(Get<float>(generator, "damage")));
                if (ball.GetComponent<SpriteRenderer>().color.a < 0.5f) sb.Append(" (not yet shown)");
                if (cam != null)
                {
                    // The ground point the camera sees behind the ball: where a tap hits it.
                    Ray ray = cam.ScreenPointToRay(cam.WorldToScreenPoint(ball.transform.position));
                    Vector3 ground = ray.GetPoint(-ray.origin.y / ray.direction.y);
                    sb.Append(" tap ").Append(N(ground.x)).Append(' ').Append(N(ground.z));
                }
                sb.AppendLine();
            }
            return sb.ToString();
        }
    }
}
