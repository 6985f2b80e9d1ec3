-- The licences that LicenseLoader looks up. No rows ship.
CREATE TABLE IF NOT EXISTS main_license (
    username VARCHAR(64) NOT NULL,
    license_id VARCHAR(128) NOT NULL,
    hotel_name VARCHAR(128) NOT NULL,
    amount_of_slots INT NOT NULL,
    valid_until DATETIME NOT NULL,
    PRIMARY KEY (username, license_id)
);
