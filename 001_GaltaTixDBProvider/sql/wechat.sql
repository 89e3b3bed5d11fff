-- WeChat database (MySQL/MariaDB): the WeChat users' bound client accounts that ClientProvider reads.
CREATE TABLE IF NOT EXISTS ims_misbind (
    id INT AUTO_INCREMENT PRIMARY KEY,
    from_user VARCHAR(64) NOT NULL,
    user_no VARCHAR(32) NOT NULL,
    user_name VARCHAR(100),
    user_addr VARCHAR(255),
    KEY idx_from_user (from_user)
) DEFAULT CHARSET=utf8mb4;
