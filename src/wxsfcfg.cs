/*
 * Holds a flat set of string settings: shop account values, the parts of a database connection,
 * and further codes and keys. Each is a read-write property over a private field, with no
 * validation, conversion or defaults beyond null.
 */
namespace WhyAutoReg
{
    public class wxsfcfg
    {
        /// <summary>
        /// Every backing field starts null until its property is set, and no property reads or
        /// checks another.
        /// </summary>
        private string shop_user_id_;
        private string shop_pwd_;
        private string shop_id_;
        private string db_ip_;
        private string db_port_;
        private string db_inst_;
        private string db_uid_;
        private string db_pwd_;
        private string db_name_;
        private string phone_code_;
        private string auth_code_;
        private string active_;
        private string modn_;
        private string pub_key_;
        private string evmetor_prod_type_;
        private string communicatetype_;
        public string shop_user_id
        {
            get { return shop_user_id_; }
            set { shop_user_id_ = value; }
        }
        public string shop_pwd
        {
            get { return shop_pwd_; }
            set { shop_pwd_ = value; }
        }
        public string shop_id
        {
            get { return shop_id_; }
            set { shop_id_ = value; }
        }

        /// <summary>
        /// The database values are kept apart and as text; db_port, for example, is a string, so a
        /// caller building a connection string must combine and convert them itself.
        /// </summary>
        public string db_ip
        {
            get { return db_ip_; }
            set { db_ip_ = value; }
        }
        public string db_port
        {
            get { return db_port_; }
            set { db_port_ = value; }
        }
        public string db_inst
        {
            get { return db_inst_; }
            set { db_inst_ = value; }
        }
        public string db_uid
        {
            get { return db_uid_; }
            set { db_uid_ = value; }
        }
        public string db_pwd
        {
            get { return db_pwd_; }
            set { db_pwd_ = value; }
        }
        public string db_name
        {
            get { return db_name_; }
            set { db_name_ = value; }
        }
        public string phone_code
        {
            get { return phone_code_; }
            set { phone_code_ = value; }
        }
        public string auth_code
        {
            get { return auth_code_; }
            set { auth_code_ = value; }
        }
        public string active
        {
            get { return active_; }
            set { active_ = value; }
        }
        public string modn
        {
            get { return modn_; }
            set { modn_ = value; }
        }
        /// <summary>
        /// pub_key and modn are stored exactly as assigned; this class neither parses nor checks
        /// them.
        /// </summary>
        public string pub_key
        {
            get { return pub_key_; }
            set { pub_key_ = value; }
        }
        public string evmetor_prod_type
        {
            get { return evmetor_prod_type_; }
            set { evmetor_prod_type_ = value; }
        }
        public string communicatetype
        {
            get { return communicatetype_; }
            set { communicatetype_ = value; }
        }
    }
}
