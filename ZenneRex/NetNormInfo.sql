-- The network reference database, СЕТИ/NetNormInfo.sqlite in the data folder: the editor's
-- catalogue of tables, captions and lookups, and the tables it edits, with a row or two each.
CREATE TABLE TABLES_TYPE (id INTEGER PRIMARY KEY, table_name TEXT NOT NULL, table_caption TEXT, is_system_table BOOLEAN NOT NULL DEFAULT 0);
CREATE TABLE FIELDS_TYPE (fieldname TEXT NOT NULL, fieldtable INTEGER NOT NULL, FieldDescription TEXT, FieldVisible BOOLEAN NOT NULL DEFAULT 1);
CREATE TABLE LU_FIELDS (table_name TEXT NOT NULL, table_lu_field TEXT NOT NULL, LU_table_name TEXT NOT NULL, LU_table_key TEXT NOT NULL, LU_table_desc TEXT NOT NULL);

CREATE TABLE MATERIALS (material_id INTEGER PRIMARY KEY, material_name TEXT, thickness REAL NOT NULL);
CREATE TABLE PIPE_DIAMETERS (pipe_id INTEGER PRIMARY KEY, material_id INTEGER, outer_diameter REAL, passage_diameter REAL, pipe_wall_width REAL, inner_diameter REAL);
CREATE TABLE DETAILS_GROUPS (DetGr_id INTEGER PRIMARY KEY, DetGr_name TEXT);

INSERT INTO TABLES_TYPE VALUES (1, 'PIPE_DIAMETERS', 'Диаметры труб', 0), (2, 'MATERIALS', 'Материалы', 0), (3, 'DETAILS_GROUPS', 'Группы узлов', 0);
INSERT INTO FIELDS_TYPE VALUES
    ('pipe_id', 1, 'Код', 0), ('material_id', 1, 'Материал', 1), ('outer_diameter', 1, 'Наружный диаметр, мм', 1),
    ('passage_diameter', 1, 'Условный проход, мм', 1), ('pipe_wall_width', 1, 'Толщина стенки, мм', 1), ('inner_diameter', 1, 'Внутренний диаметр, мм', 1),
    ('material_id', 2, 'Код', 0), ('material_name', 2, 'Материал', 1),
    ('DetGr_id', 3, 'Код группы', 1), ('DetGr_name', 3, 'Группа узлов', 1);
INSERT INTO LU_FIELDS VALUES ('PIPE_DIAMETERS', 'material_id', 'MATERIALS', 'material_id', 'material_name');

INSERT INTO MATERIALS VALUES (1, 'Сталь', 0), (2, 'Полиэтилен', 0);
INSERT INTO PIPE_DIAMETERS VALUES (1, 1, 57, 57, 3.5, 50), (2, 2, 110, 110, 10, 90);
