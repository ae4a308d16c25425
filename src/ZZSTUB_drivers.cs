namespace GARSATEC {
public class MITSUBISHI_FX_MC_QNA_3E_COM{} public class SIEMENS_S7_COM{} public class PANASONIC_COM{} public class OPCDLL{} public class OMRON_HOSTLINK_COM{} public class OMRON_FINS_TCP_COM{}
public class MQTTDLL{} public class MITSUBISHI_Q_MC_QNA_3E_COM{} public class KEYENCE_HOSTLINK_COM{} public class AB_M8XX_EIP{}
}
