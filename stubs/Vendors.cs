// Stand-ins for two engine add-ons the scripts name: the car kit's mobile buttons (RCC_MobileButtons,
// only held in a field) and the road tool's namespace (EasyRoads3Dv3, only a using).
using UnityEngine;

public class RCC_MobileButtons : MonoBehaviour { }

namespace EasyRoads3Dv3 { }
