namespace GARSATEC {
public class SQLEXE{} public class 字段{public enum DatType{Bool}} public class Employee{} public class limits{} public class REPLACE{} public class PC_DATETIME_ADDR{} public class PAGE_CONFIG{} public class DBCON{}
public class ST_SW_IF{} public class PLC数值{} public class OpSet{} public class MODBUS_TCP_SERVER{} public class CQ{}
}
