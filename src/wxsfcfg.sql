create table wxsfcfg (
    shop_user_id text,
    shop_id text,
    db_ip text,
    db_port text,
    db_inst text,
    db_uid text,
    db_pwd text,
    db_name text,
    auth_code text,
    active text,
    evmetor_prod_type text,
    communicatetype text
);
