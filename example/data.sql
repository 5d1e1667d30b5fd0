-- Rows for the example, loaded after sql/schema.sql: one inventory, eggs in pieces, dozens and
-- gross, and a confirmed receipt of today with two lines (1 gross for 2880, 2 dozen for 480).
INSERT INTO ProductLevel VALUES (1, 'Main store');
INSERT INTO UnitSmall VALUES (1, 'piece');
INSERT INTO UnitLarge VALUES (1, 'piece'), (2, 'dozen'), (3, 'gross');
INSERT INTO UnitRatio VALUES (1, 1, 1), (1, 2, 12), (1, 3, 144);
INSERT INTO Materials VALUES (1, 'EGG', 'Egg', 1, 0);
INSERT INTO DocumentType VALUES (1, 1, 1, 'Receive', 1, 1, 0);
INSERT INTO Document VALUES (1, 1, CURDATE(), 'Example receipt', 1, 1, YEAR(CURDATE()), MONTH(CURDATE()), 2, 1, 1, 0);
INSERT INTO DocDetail VALUES (1, 1, 1, 1, 2880, 144), (2, 1, 1, 1, 480, 24);
